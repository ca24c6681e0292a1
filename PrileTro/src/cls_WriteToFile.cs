/*
 * Appends time-stamped lines to daily log files: the general log under Log\ beside the program,
 * errors under the folder the caller names, and named logs under Log\<folder>\.
 */
using System;
using System.IO;

namespace PrileTro
{
    public static class cls_WriteToFile
    {
        private static readonly object Gate = new object();

        public static void WriteToFile(string Message)
        {
            Append(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), Message);
        }

        public static void WriteToFileError(string Message, string Path_Error)
        {
            Append(Path_Error, Message);
        }

        public static void WriteToFileBySerial(string Message, string FolderName)
        {
            Append(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", FolderName), Message);
        }

        private static void Append(string folder, string Message)
        {
            try
            {
                lock (Gate)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"),
                        DateTime.Now.ToString("HH:mm:ss") + " " + Message + Environment.NewLine);
                }
            }
            catch
            {
                // A log that can't be written must not stop the caller.
            }
        }
    }
}
