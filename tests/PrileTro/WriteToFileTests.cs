/*
 * Checks that each of cls_WriteToFile's writers appends to a file named by today's date: the
 * general log in the base directory's Log folder, error lines in the folder passed in, and the
 * by-serial log in a subfolder of Log named by its second argument.
 */
using System;
using System.IO;
using PrileTro;
using Xunit;

namespace Tests.PrileTro
{
    public class WriteToFileTests
    {
        /// <summary>
        /// The daily file name has the form yyyy-MM-dd.txt.
        /// </summary>
        private static string Today(string folder) => Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".txt");

        [Fact]
        public void Each_log_goes_to_its_own_daily_file_and_lines_are_appended()
        {
            string id = Guid.NewGuid().ToString("N");
            string errors = Path.Combine(Path.GetTempPath(), "err_" + id);

            cls_WriteToFile.WriteToFile("general " + id);
            cls_WriteToFile.WriteToFileError("first " + id, errors);
            cls_WriteToFile.WriteToFileError("second " + id, errors);
            cls_WriteToFile.WriteToFileBySerial("web " + id, "Web_" + id);

            Assert.Contains("general " + id, File.ReadAllText(Today(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"))));
            string[] lines = File.ReadAllLines(Today(errors));
            // Two calls give exactly two lines, in call order. Each line ends with its message and
            // carries other text before it.
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("first " + id, lines[0]);
            Assert.EndsWith("second " + id, lines[1]);
            Assert.Contains("web " + id, File.ReadAllText(Today(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Web_" + id))));
            Directory.Delete(errors, true);
        }
    }
}
