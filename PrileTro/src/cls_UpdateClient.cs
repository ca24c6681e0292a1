/*
 * The update client. The update server is a folder of static files read with plain GETs under
 * UpdatorServerAddress ("http://" + ServerAddress + "/"):
 *   SoftwareList.txt                  the products the server updates, one file name a line
 *   <Product>/Version.txt             the newest version, e.g. 3.0.0.2
 *   <Product>/Description.txt         "desc~title" of that version
 *   <Product>/Update/FileList.txt     the update files, one a line: App.zip and <version>.zip
 *   <Product>/Update/App/App.zip      the whole program
 *   <Product>/Update/Files/<n>.zip    what version n adds
 * <Product> is the product's file name without its extension. The server address and the
 * installed version are kept in ServerAddress.txt and Version.txt beside the program. Result and
 * the Message of a failed Response tell why a read failed: "1" the server can't be reached, "-1"
 * the server answered with an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace PrileTro
{
    public class cls_BeforDownload
    {
        public string FileName { get; set; }
        public long DownloadSize { get; set; }
    }

    public static partial class cls_PublicClass
    {
        public static string SoftLocation = AppDomain.CurrentDomain.BaseDirectory;
        public static string ServerAddress = ReadSetting("ServerAddress.txt", "127.0.0.1:8000");
        public static string SoftwareAddress = "";
        public static string SoftwareName = "";
        public static string CurrentVersion = "";
        public static string NewVersion = "";
        public static string NewVersionDesc = "";
        public static int Result = 0;
        public static string SqlConnection = "";

        public static string UpdatorServerAddress
        {
            get
            {
                string address = ServerAddress.Trim().TrimEnd('/');
                return (address.StartsWith("http") ? address : "http://" + address) + "/";
            }
        }

        private static string ReadSetting(string fileName, string defaultValue)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : defaultValue;
        }

        private static void WriteSetting(string fileName, string value)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), value);
        }

        public static void Change_ServerAddress(string address)
        {
            ServerAddress = address.Trim();
            WriteSetting("ServerAddress.txt", ServerAddress);
        }

        public static void GetLocalVersion()
        {
            CurrentVersion = ReadSetting("Version.txt", "");
        }

        public static void SetCurrentVersion(string version)
        {
            CurrentVersion = version.Trim();
            WriteSetting("Version.txt", CurrentVersion);
        }

        private static WebClient NewClient()
        {
            return new WebClient { Encoding = Encoding.UTF8 };
        }

        /// <summary>
        /// 1 when the server can't be reached, -1 when it answered with an error, 0 when it has no
        /// such file.
        /// </summary>
        private static int ErrorCode(Exception ex)
        {
            WebException webEx = ex as WebException;
            if (webEx == null)
                return -1;
            HttpWebResponse response = webEx.Response as HttpWebResponse;
            if (response == null)
                return 1;
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : -1;
        }

        private static string ProductAddress(string softwareName)
        {
            int dot = softwareName.LastIndexOf('.');
            return UpdatorServerAddress + (dot > 0 ? softwareName.Substring(0, dot) : softwareName) + "/";
        }

        public static async Task<Response<string>> GetSoftwareNameAsync()
        {
            try
            {
                using (WebClient client = NewClient())
                {
                    string text = await client.DownloadStringTaskAsync(UpdatorServerAddress + "SoftwareList.txt");
                    string[] names = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(a => a.Trim()).Where(a => a != "").ToArray();
                    return new Response<string>(true, "", names, names);
                }
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function GetSoftwareNameAsync =>" + Environment.NewLine + ex.ToString(), LogPath_Error);
                return new Response<string>(false, ErrorCode(ex) == 1 ? "1" : "-1", null, null);
            }
        }

        /// <summary>
        /// Takes the first product of the server's list that stands beside the program, or "".
        /// </summary>
        public static void GetSoftwareNameForLstserver(string[] names)
        {
            SoftwareName = (names ?? new string[0])
                .FirstOrDefault(a => File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a))) ?? "";
        }

        private static void ReadNewVersion(string version, string desc)
        {
            NewVersion = version.Trim();
            NewVersionDesc = (desc ?? "").Trim();
            Result = 0;
        }

        private static string ReadDescription(WebClient client, string productAddress)
        {
            try
            {
                return client.DownloadString(productAddress + "Description.txt");
            }
            catch (WebException)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the newest version of the product SoftwareAddress points at.
        /// </summary>
        public static void GetNewVersion()
        {
            NewVersion = "";
            NewVersionDesc = "";
            try
            {
                using (WebClient client = NewClient())
                {
                    string version = client.DownloadString(SoftwareAddress + "Version.txt");
                    ReadNewVersion(version, ReadDescription(client, SoftwareAddress));
                }
            }
            catch (Exception ex)
            {
                Result = ErrorCode(ex);
                cls_WriteToFile.WriteToFileError("Error in Function GetNewVersion =>" + Environment.NewLine + ex.ToString(), LogPath_Error);
            }
        }

        public static async Task<Response<string>> GetNewVersionAsync(string softwareName)
        {
            NewVersion = "";
            NewVersionDesc = "";
            string productAddress = ProductAddress(softwareName);
            try
            {
                using (WebClient client = NewClient())
                {
                    string version = await client.DownloadStringTaskAsync(productAddress + "Version.txt");
                    string desc = "";
                    try
                    {
                        desc = await client.DownloadStringTaskAsync(productAddress + "Description.txt");
                    }
                    catch (WebException)
                    {
                    }
                    ReadNewVersion(version, desc);
                    return new Response<string>(true, "", null, null, NewVersion);
                }
            }
            catch (Exception ex)
            {
                Result = ErrorCode(ex);
                cls_WriteToFile.WriteToFileError("Error in Function GetNewVersionAsync =>" + Environment.NewLine + ex.ToString(), LogPath_Error);
                return new Response<string>(false, Result.ToString(), null, null);
            }
        }

        /// <summary>
        /// Lists the update files with their sizes, read from each file's Content-Length.
        /// </summary>
        public static async Task<Response<cls_BeforDownload>> ListFileAsync(string softwareName)
        {
            string updateAddress = ProductAddress(softwareName) + "Update/";
            try
            {
                string text;
                using (WebClient client = NewClient())
                {
                    text = await client.DownloadStringTaskAsync(updateAddress + "FileList.txt");
                }
                List<cls_BeforDownload> files = new List<cls_BeforDownload>();
                foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string fileName = line.Trim();
                    if (fileName == "")
                        continue;
                    HttpWebRequest request = WebRequest.CreateHttp(updateAddress + (fileName == "App.zip" ? "App/" : "Files/") + fileName);
                    request.Method = "HEAD";
                    using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                    {
                        files.Add(new cls_BeforDownload() { FileName = fileName, DownloadSize = response.ContentLength });
                    }
                }
                return new Response<cls_BeforDownload>(true, "", files, files.ToArray());
            }
            catch (Exception ex)
            {
                return new Response<cls_BeforDownload>(false, "Error in Function ListFileAsync =>" + Environment.NewLine + ex.ToString(), null, null);
            }
        }

        /// <summary>
        /// Whether the configured update server answers at all.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(UpdatorServerAddress);
                request.Method = "HEAD";
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether more than Count processes of that name run.
        /// </summary>
        public static bool CountMultiRunProgram(string ProcessName, int Count)
        {
            return Process.GetProcessesByName(ProcessName).Length > Count;
        }

        /// <summary>
        /// Empties the folder, keeping the folder itself.
        /// </summary>
        public static void deleteSubDirectory(string path)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                foreach (FileInfo file in directory.GetFiles())
                    file.Delete();
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                    subDirectory.Delete(true);
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function deleteSubDirectory =>" + Environment.NewLine + ex.ToString(), LogPath_Error);
            }
        }

        /// <summary>
        /// Reads the SQL Server data source of that ODBC name into SqlConnection; false when the
        /// name is not set up on this machine.
        /// </summary>
        public static bool GetOdbc(string name, string key, string data)
        {
            try
            {
                RegistryKey registry = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\" + name)
                    ?? Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\" + name);
                if (registry == null)
                    return false;
                using (registry)
                {
                    SqlConnection = "Data Source=" + registry.GetValue("Server") + ";Initial Catalog=" + registry.GetValue("Database") + ";Integrated Security=True";
                }
                return true;
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function GetOdbc =>" + Environment.NewLine + ex.ToString(), LogPath_Error);
                return false;
            }
        }
    }
}
