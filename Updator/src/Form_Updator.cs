/*
 * Updates one installed program from a server through a few steps. When the form loads, it finds
 * out which program is installed, closes that program's running processes and shows the local and
 * server versions. The update button first stops the services or IIS site tied to that program. A
 * background thread then downloads each numbered zip newer than the local version, plus App.zip,
 * into a temp folder and waits on a shared completion counter. It then extracts the zips, copies
 * the files over the application folder, runs the .sql scripts, and restarts what it stopped. The
 * counters and the FirstDown and StrMsg lists are shared by the event handlers and the worker
 * threads, which reach the controls through Invoke.
 */
using PrileTro;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Microsoft.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Updator.Class;

namespace Updator
{
    public partial class Form_Updator : Form
    {
        /// <summary>
        /// Temp working folder for one update run. The downloaded zips are placed at its top level
        /// and extract into subfolders beside them. Its Install subfolder gathers installer and
        /// script files from every package. btn_Update_Click empties it before downloading, and it
        /// is emptied again when the form closes.
        /// </summary>
        string UpdatorPath = Path.GetTempPath() + "SpUpdator\\";
        /// <summary>
        /// Number of downloads the worker expects: each numbered zip newer than the local version,
        /// plus one for App.zip. With three newer zips it is 4, and the worker waits until Count
        /// reaches it.
        /// </summary>
        int CountUpdate = 0;
        /// <summary>
        /// Number of downloads finished without error. It is raised by AsyncCompleted on the
        /// WebClient callback and polled by the worker thread's wait loop. btn_Update_Click resets
        /// it to zero.
        /// </summary>
        int Count = 0;
        /// <summary>
        /// Running_Public, Running_Web, Running_TcpClient and Running_Online are set to true only
        /// when Start_Stop_Service(false) finds that service or site running before stopping it.
        /// Start_Stop_Service(true) restarts a target only if its flag is set, so a service that
        /// was already stopped stays stopped.
        /// </summary>
        bool Running_Public;
        bool Running_Web;
        bool Running_TcpClient;
        bool Running_Online;
        /// <summary>
        /// Sum in bytes of the DownloadSize of every file picked for download. Its int value
        /// becomes the progress bar Maximum.
        /// </summary>
        long downSize = 0;
        /// <summary>
        /// downSize in megabytes rounded to three decimals, shown as the total in the progress
        /// label. For example, 5,767,168 bytes gives 5.5.
        /// </summary>
        double TotalDown = 0;
        /// <summary>
        /// Error texts gathered during extraction, copying and saving. ChkUpdateApp takes the
        /// failure path whenever the list is not empty. Each button handler clears it before it
        /// starts.
        /// </summary>
        List<string> StrMsg = new List<string>();
        /// <summary>
        /// Last reported byte count for each file name. It lets DownloadProgressChanged add only
        /// the new bytes to the shared progress bar, not the running total of each file.
        /// </summary>
        List<FirstDown> FirstDown = new List<FirstDown>();
        /// <summary>
        /// Set by LoadProgram when any check fails. btn_ChIpServer_Click reports a working
        /// connection only while it is false.
        /// </summary>
        bool IsError = false;

        /// <summary>
        /// Set when any download finishes with an error or its completion handler throws. The
        /// worker's wait loop then stops, the services are restarted, and a network error is shown.
        /// </summary>
        bool ErrorComplete = false;
        public Form_Updator()
        {
            InitializeComponent();
            // Set_Theme is called after InitializeComponent because the panels and buttons it
            // receives are created there.
            Program.Set_Theme(this, PicturePanel, ServerPanel, UpdatePanel, btn_Update, btn_UpdateNoDownload, btn_OpenPrimarySoftware, btn_ChIpServer);
        }

        /// <summary>
        /// Runs for every progress report of every WebClient. The work is posted to the UI thread
        /// with BeginInvoke because the handler does not run on that thread. The progress bar value
        /// is the sum of bytes received across all files, kept by adding each file's growth since
        /// its previous report.
        /// </summary>
        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(
                    () =>
                    {
                        // Both counts arrive as long values and are converted to double through
                        // their string form.
                        double BytesIn = double.Parse(e.BytesReceived.ToString());
                        double TotalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                        // The fileName query entry is added before DownloadFileAsync starts. It is
                        // the only link between a progress report and the file it belongs to.
                        string FileName = ((WebClient)sender).QueryString["fileName"];
                        FirstDown f = FirstDown.FirstOrDefault(a => a.FileName == FileName);
                        // First report for this file: its whole byte count is added and saved. For
                        // example, a first report of 40,000 bytes adds 40,000.
                        if (f == null)
                        {
                            progressBarDownload.Value = progressBarDownload.Value + int.Parse(Math.Truncate(BytesIn).ToString());
                            FirstDown.Add(new FirstDown()
                            {
                                FileName = FileName,
                                FileSize_Down = BytesIn
                            });
                        }
                        else
                        {
                            // Later reports add only the growth. If the last stored count was
                            // 40,000 and this report says 65,000, then 25,000 is added and 65,000
                            // is stored.
                            double diff = BytesIn - f.FileSize_Down;

                            progressBarDownload.Value = progressBarDownload.Value + int.Parse(Math.Truncate(diff).ToString());
                            f.FileSize_Down = BytesIn;
                        }
                        // Converts the combined byte value to megabytes. For example, 1,572,864
                        // becomes 1.5.
                        double downloadedMB = Math.Round((progressBarDownload.Value / 1024.0 / 1024.0), 3);

                        lblBytesReceived.Text = "Downloaded " + downloadedMB.ToString() + " MB of " + TotalDown.ToString() + " MB";
                    }));
        }
        /// <summary>
        /// Runs once for each finished download. On error it logs the message and sets
        /// ErrorComplete, which ends the worker's wait. On success it raises Count and updates the
        /// counter label through Invoke, since the callback is not on the UI thread.
        /// </summary>
        private void AsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    var FileName = ((WebClient)sender).QueryString["fileName"];
                    System.Diagnostics.Debug.WriteLine("Error in Function AsyncCompleted=>" + Environment.NewLine + e.Error.Message);

                    cls_WriteToFile.WriteToFileError("Error in Function AsyncCompleted =>" + Environment.NewLine + e.Error.Message, cls_PublicClass.LogPath_Error);
                    ErrorComplete = true;
                }
                else
                {
                    // The worker thread compares this counter with CountUpdate to decide that
                    // every file has arrived.
                    Count++;
                    this.Invoke(new Action(() =>
                    {
                        lblCount.Text = Count.ToString() + "/" + CountUpdate.ToString();
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failure in the handler itself is treated like a failed download, so the worker
                // stops waiting and does not wait for a count that will not be reached.
                ErrorComplete = true;
                System.Diagnostics.Debug.WriteLine("Error in Function AsyncError=>" + Environment.NewLine + ex.ToString());

                cls_WriteToFile.WriteToFileError("Error in Function AsyncCompleted =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }

        /// <summary>
        /// Runs on the worker thread once Count has reached CountUpdate. The order matters:
        /// UpdateApp extracts the zips and moves their Install files into the shared Install
        /// folder. RunScript can then find the .sql files there. ChkUpdateApp comes last because it
        /// reports the collected errors and restarts the services.
        /// </summary>
        private void DownloadCompleted()
        {
            try
            {
                if (Count >= CountUpdate)
                {
                    UpdateApp();

                    RunScript();

                    ChkUpdateApp();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error in Function UpdateApp=> " + ex.Message);
                cls_WriteToFile.WriteToFileError("Error in Function UpdateCompleted =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }

        /// <summary>
        /// Extraction must come first, because CopyApp only works on the subfolders that the
        /// extraction creates in UpdatorPath.
        /// </summary>
        private void UpdateApp()
        {
            try
            {
                ExtractFile();
                CopyApp();

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error in Function UpdateApp=> " + ex.Message);
                cls_WriteToFile.WriteToFileError("Error in Function UpdateApp =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }
        /// <summary>
        /// Opens each file at the top level of UpdatorPath as a zip archive and writes its entries
        /// relative to that folder. A failure in one archive is logged and added to StrMsg, and the
        /// other archives are still processed.
        /// </summary>
        public void ExtractFile()
        {
            string[] files = Directory.GetFiles(UpdatorPath);
            // A trailing separator is added so the prefix test below cannot match a sibling folder
            // that only begins with the same text. For example, SpUpdatorX does not start with
            // SpUpdator\.
            string basePath = Path.GetFullPath(UpdatorPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            foreach (string currentFile in files)
            {
                try
                {

                    using (ZipArchive archive = new ZipArchive(File.OpenRead(currentFile)))
                    {

                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {

                            // The entry name is resolved to a full path. A name that climbs out of
                            // UpdatorPath, such as "..\x.dll", fails the prefix test and throws.
                            // The catch below then abandons the rest of that archive, and entries
                            // already written stay on disk.
                            string destinationPath = Path.GetFullPath(Path.Combine(UpdatorPath, entry.FullName));
                            if (!destinationPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidDataException("Entry " + entry.FullName + " is outside the extraction folder");
                            }

                            // Parent folders are created for every entry, so a folder entry still
                            // produces its folder even though nothing is extracted for it.
                            var directoryName = Path.GetDirectoryName(destinationPath);
                            if (!Directory.Exists(directoryName))
                            {
                                Directory.CreateDirectory(directoryName);
                            }

                            // An entry with an empty or blank Name is a folder entry such as
                            // "Files/". Only its folder is created above. Any other entry is
                            // written, replacing an existing file.
                            if (!String.IsNullOrWhiteSpace(entry.Name))
                            {
                                entry.ExtractToFile(destinationPath, true);
                            }

                        }

                    }
                }
                catch (Exception ex)
                {
                    // The archive's file name is the text after the last backslash. It is only
                    // used in the log and in the StrMsg text that sends ChkUpdateApp to its
                    // failure path.
                    string zipFileName = "";
                    if (currentFile != "")
                    {
                        zipFileName = currentFile.Substring((currentFile.LastIndexOf("\\") + 1));
                    }
                    System.Diagnostics.Debug.WriteLine("Error in Function UpdateApp =>" + Environment.NewLine + "Unzip file " + zipFileName + ex.ToString());
                    cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Unzip file " + zipFileName + ")  =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                    StrMsg.Add("Error in Function UpdateApp(Unzip file " + zipFileName + ")  =>" + Environment.NewLine + ex.Message);
                }

            }
            // The shared Install folder is created even when no archive supplied one. CopyApp
            // moves files into it, and RunScript, ChkUpdateApp and btn_Save_Click list its
            // contents.
            if (!Directory.Exists(Path.GetTempPath() + "SpUpdator\\Install"))
            {
                Directory.CreateDirectory(Path.GetTempPath() + "SpUpdator\\Install");
            }

        }

        /// <summary>
        /// Works in two passes over UpdatorPath's subfolders, sorted by path. The first pass moves
        /// every file in a subfolder's Install folder into the shared Install folder. The second
        /// pass copies every other subfolder over the application's base directory, so a later
        /// folder in sort order replaces files that an earlier one wrote.
        /// </summary>
        public void CopyApp()
        {
            string[] directories = Directory.GetDirectories(UpdatorPath)
             .OrderBy(a => a).ToArray();
            foreach (string SubDirectory in directories)
            {
                try
                {
                    // Each package's installer and script files are gathered in one place, so
                    // RunScript and btn_Save_Click only need to read a single folder.
                    if (Directory.Exists(SubDirectory + "\\Install"))
                    {
                        string[] files = Directory.GetFiles(SubDirectory + "\\Install");

                        foreach (string file in files)
                        {
                            int count = 1;
                            string fileNameOnly = Path.GetFileNameWithoutExtension(file);
                            string extension = Path.GetExtension(file);
                            string path = Path.GetTempPath() + "SpUpdator\\Install\\" + fileNameOnly + extension;
                            // A name clash adds a number before the extension. If setup.exe is
                            // already there, the file becomes setup(1).exe; if that exists too, it
                            // becomes setup(2).exe, and so on.
                            while (File.Exists(path))
                            {
                                string tempFileName = fileNameOnly + "(" + count++ + ")";
                                path = Path.GetTempPath() + "SpUpdator\\Install\\" + tempFileName + extension;
                            }
                            File.Move(file, path);
                        }
                    }


                }
                catch (Exception ex)
                {
                    // A failure in one subfolder is logged with that folder's name, and the loop
                    // goes on with the next subfolder.
                    string file_name = SubDirectory != "" ? SubDirectory.Substring(SubDirectory.LastIndexOf("\\") + 1) : "";
                    cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Copy File Install => " + file_name + ")  =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                }
            }

            // The test checks the whole path for "Install". This skips the shared Install folder,
            // which the first pass filled and which must not be copied into the application
            // folder.
            foreach (var item in directories)
            {
                if (item.Contains("Install"))
                {
                    continue;
                }

                string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                CopyDirectory(new DirectoryInfo(item), new DirectoryInfo(currentDirectory));
            }

        }

        /// <summary>
        /// Copies a folder tree onto the destination. Existing files are overwritten and missing
        /// folders are created. Subfolders whose names contain "Install" are skipped at every
        /// level. Each file is copied inside its own try, so one failed file is recorded and the
        /// rest are still copied. Folder-level failures are caught once for the whole call.
        /// </summary>
        public void CopyDirectory(DirectoryInfo source, DirectoryInfo destination)
        {
            try
            {
                if (!destination.Exists)
                {
                    destination.Create();
                }

                // Copy all files.
                Array.ForEach(Directory.GetFiles(source.FullName),
                              originalFileLocation =>
                              {
                                  try
                                  {
                                      FileInfo sourceFile = new FileInfo(originalFileLocation);
                                      // The target path is built by replacing the source root text
                                      // with the destination root text in the file's full path.
                                      FileInfo destinationFile = new FileInfo(originalFileLocation
                                              .Replace(source.FullName, destination.FullName));

                                      // An existing file is overwritten. Otherwise its folder is
                                      // created first and the copy is made without the overwrite
                                      // flag.
                                      if (destinationFile.Exists)
                                      {
                                          sourceFile.CopyTo(destinationFile.FullName, true);

                                      }
                                      else
                                      {
                                          Directory.CreateDirectory(destinationFile.DirectoryName);
                                          sourceFile.CopyTo(destinationFile.FullName, false);

                                      }

                                  }
                                  catch (Exception ex)
                                  {
                                      string Msg = "";
                                      string fileName = "";
                                      // For this exact HResult, the file name is cut from the
                                      // exception message: it is the text after the last backslash
                                      // and before the first "' ". For any other error, it is
                                      // taken from the source path.
                                      if (ex.HResult == -2147024864)
                                      {
                                          var SatrtIndexFirst = (ex.Message.LastIndexOf("\\"));
                                          var EndIndexFirst = (ex.Message.IndexOf("' "));
                                          fileName = ex.Message.Substring(SatrtIndexFirst + 1, (EndIndexFirst - (SatrtIndexFirst + 1)));

                                      }
                                      else
                                      {

                                          fileName = originalFileLocation != "" ? originalFileLocation.Substring((originalFileLocation.LastIndexOf("\\") + 1)) : "";
                                      }
                                      // A copy failure on Newtonsoft.Json.dll is neither logged
                                      // nor added to StrMsg, so it never sends ChkUpdateApp to the
                                      // failure path.
                                      if (fileName != "Newtonsoft.Json.dll")
                                      {
                                          Msg = "Error in Function UpdateApp(Copy All File App => " + fileName + ")  =>" + Environment.NewLine + ex.Message;
                                          // If the message says the file is used by another
                                          // process, a short note naming the file is added to
                                          // StrMsg. Any other error adds the full message.
                                          if (ex.Message.Contains("used by another process"))
                                          {
                                              StrMsg.Add("فایل " + fileName + " توسط برنامه دیگر در حال استفاده می باشد");
                                          }
                                          else
                                          {
                                              StrMsg.Add(Msg);
                                          }



                                          System.Diagnostics.Debug.WriteLine(Msg);

                                          cls_WriteToFile.WriteToFileError(ex.ToString(), cls_PublicClass.LogPath_Error);

                                      }

                                  }

                              });



                // Copy SubDirectories.
                foreach (var sourceSubDirectory in source.GetDirectories())
                {
                    var destinationSubDirectory = Path.Combine(destination.FullName, sourceSubDirectory.Name);

                    if (!sourceSubDirectory.Name.Contains("Install"))
                        CopyDirectory(sourceSubDirectory, new DirectoryInfo(destinationSubDirectory));
                }
            }
            catch (Exception ex)
            {
                // A failure while listing or creating folders ends the copy of this tree. It is
                // added to StrMsg, so the run is reported as failed.
                StrMsg.Add(ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.Message);
                cls_WriteToFile.WriteToFileError(ex.ToString(), cls_PublicClass.LogPath_Error);
            }


        }


        /// <summary>
        /// Reads each .sql file in the shared Install folder in full, in the order
        /// Directory.GetFiles returns them, and runs it through the static overload. A file that
        /// cannot be read is logged and skipped. The static overload logs its own SQL errors, so
        /// one failed script does not stop the next.
        /// </summary>
        public void RunScript()
        {
            string[] subFiles = Directory.GetFiles(Path.GetTempPath() + "SpUpdator\\Install");
            foreach (string file in subFiles)
            {
                if (Path.GetExtension(file) == ".sql")
                {
                    try
                    {
                        string script = string.Empty;
                        using (FileStream fileStream = File.Open(file, FileMode.Open))
                        using (StreamReader streamReader = new StreamReader(fileStream))
                            script = streamReader.ReadToEnd();

                        RunScript(script);
                    }
                    catch (Exception ex)
                    {
                        string file_name = file != "" ? file.Substring(file.LastIndexOf("\\") + 1) : "";
                        cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Unzip file " + file_name + ")  =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one script on the database named by cls_PublicClass.SqlConnection, using an SMO
        /// ServerConnection inside a transaction. The commit runs only if ExecuteNonQuery returns
        /// without an exception. Errors are logged, and the inner exception's message is used when
        /// there is one.
        /// </summary>
        public static void RunScript(string script)
        {
            ServerConnection conn = null;
            try
            {
                conn = new ServerConnection(new SqlConnection(cls_PublicClass.SqlConnection));
                Server server = new Server(conn);
                conn.BeginTransaction();
                server.ConnectionContext.ExecuteNonQuery(script);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {

                if (ex.InnerException != null)
                {
                    cls_WriteToFile.WriteToFileError(ex.InnerException.Message, cls_PublicClass.LogPath_Error);
                }
                else
                {
                    cls_WriteToFile.WriteToFileError(Environment.NewLine + "MSG=> " + ex.ToString(), cls_PublicClass.LogPath_Error);

                }
            }
            finally
            {
                // conn stays null if building the connection threw, so the null-conditional call
                // avoids a second exception in finally.
                conn?.Disconnect();
            }
        }

        /// <summary>
        /// Runs on a worker thread and reaches the controls through Invoke. Files left in the
        /// Install folder, except those whose path contains .db or .sql, count as installers the
        /// user must save. If StrMsg holds errors, they are shown and the retry button without
        /// download is enabled. Otherwise the stopped services are restarted and the new version is
        /// passed on.
        /// </summary>
        private void ChkUpdateApp()
        {
            string[] subFiles = Directory.GetFiles(Path.GetTempPath() + "SpUpdator\\Install");
            // The test checks the full path, so a folder name that contains ".db" or ".sql" would
            // also drop the file from the list.
            subFiles = subFiles.Where(a => !a.Contains(".db") && !a.Contains(".sql")).ToArray();

            this.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Default;
                btn_OpenPrimarySoftware.Enabled = true;
            }));

            // Any error collected during extraction, copying or saving selects this branch. Script
            // errors are only logged and never reach StrMsg, so they do not select it.
            if (StrMsg.Count > 0)
            {
                Form_ErrorMessage form_ErrorMessage = new Form_ErrorMessage(StrMsg);
                form_ErrorMessage.ShowDialog();

                this.Invoke(new Action(() =>
                {
                    if (subFiles.Length > 0)
                    {
                        btn_Save.Enabled = true;
                    }
                    // Only this failure path enables the retry without download, which repeats the
                    // copy and script steps on the files already extracted.
                    btn_UpdateNoDownload.Enabled = true;
                    lblCheck.Text = "بروز رسانی نرم افزار با خطا همراه گردید. برای تکمیل بروز رسانی لازم است موارد را بررسی نموده و دکمه بروز رسانی بدون دانلود را انتخاب نمایید. ";
                }));
                MessageBox.Show(lblCheck.Text, "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }
            else
            {
                // Only the services that Start_Stop_Service(false) recorded as running are
                // restarted.
                Start_Stop_Service(true);


                this.Invoke(new Action(() =>
                {
                    btn_UpdateNoDownload.Enabled = false;
                }));
                // If installer files remain, the save button is enabled and the message tells the
                // user to save and install them.
                if (subFiles.Length > 0)
                {
                    this.Invoke(new Action(() =>
                    {
                        btn_Save.Enabled = true;
                        lblCheck.Text = "بروزرسانی نرم افزار با موفقیت انجام گردید. برای تکمیل بروزرسانی لازم است  موارد را توسط دکمه ذخیره برروی سیستم خود قرار داده و سپس نصب نمایید. ";
                    }));
                }
                else
                {
                    this.Invoke(new Action(() =>
                    {
                        lblCheck.Text = "بروز رسانی نرم افزار با موفقیت انجام گردید.";

                    }));
                }
                MessageBox.Show(lblCheck.Text, "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);

                // The displayed new version is passed to SetCurrentVersion only on the success
                // path, so a run that failed leaves this call out.
                cls_PublicClass.SetCurrentVersion(lblNewVer.Text);

            }


        }

        /// <summary>
        /// Start = false stops the services, or the IIS site, linked to
        /// cls_PublicClass.SoftwareName and records which of them were running. Start = true
        /// restarts only those. Most steps have their own try, which logs and swallows errors. The
        /// method returns false only when an exception reaches the outer catch and its inner
        /// message contains "Access is denied". Callers treat false as a reason to abort the
        /// update.
        /// </summary>
        public bool Start_Stop_Service(bool Start)
        {
            try
            {
                switch (cls_PublicClass.SoftwareName)
                {
                    // This case stops seven service controllers, each in its own try so one
                    // failure does not skip the others. Only the first one has its running state
                    // recorded, so it is the only one this case starts again.
                    case "BelroroAccess.exe":
                        if (Start)
                        {
                            try
                            {
                                if (Running_Public)
                                {
                                    cls_Public.ServiceBelroro_Public.Start();
                                    cls_Public.ServiceBelroro_Public.Refresh();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceBelroro_Public=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }
                        }
                        else
                        {
                            try
                            {
                                cls_Public.ServiceBelroro_Public.Refresh();
                                if (cls_Public.ServiceBelroro_Public.Status == ServiceControllerStatus.Running)
                                {
                                    Running_Public = true;
                                }
                                cls_Public.ServiceBelroro_Public.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Public=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            try
                            {
                                cls_Public.ServiceBelroro_PushZKT.Refresh();
                                var z = cls_Public.ServiceBelroro_PushZKT.Status;
                                cls_Public.ServiceBelroro_PushZKT.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_PushZKT=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            try
                            {
                                cls_Public.ServiceBelroro_ZKT.Refresh();
                                var z = cls_Public.ServiceBelroro_ZKT.Status;
                                cls_Public.ServiceBelroro_ZKT.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_ZKT=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }


                            try
                            {
                                cls_Public.ServiceBelroro_Suprema.Refresh();
                                var z = cls_Public.ServiceBelroro_Suprema.Status;
                                cls_Public.ServiceBelroro_Suprema.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Suprema=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }


                            try
                            {
                                cls_Public.ServiceBelroro_TrustOne.Refresh();
                                var z = cls_Public.ServiceBelroro_TrustOne.Status;
                                cls_Public.ServiceBelroro_TrustOne.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_TrustOne=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }


                            try
                            {
                                cls_Public.ServiceBelroro_Virdi.Refresh();
                                var z = cls_Public.ServiceBelroro_Virdi.Status;
                                cls_Public.ServiceBelroro_Virdi.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Virdi=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            try
                            {
                                cls_Public.ServiceBelroro_Timmy.Refresh();
                                var z = cls_Public.ServiceBelroro_Timmy.Status;
                                cls_Public.ServiceBelroro_Timmy.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Timmy=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }
                            // Each wait lasts up to 30 seconds, and a timeout is ignored. The
                            // waits run one after another, so seven stuck services could delay the
                            // stop by about 210 seconds.
                            try
                            {
                                cls_Public.ServiceBelroro_Public.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_Public.Refresh();
                            }
                            catch (Exception)
                            {

                            }
                            try
                            {
                                cls_Public.ServiceBelroro_PushZKT.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_PushZKT.Refresh();
                            }
                            catch (Exception)
                            {

                            }

                            try
                            {
                                cls_Public.ServiceBelroro_ZKT.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_ZKT.Refresh();

                            }
                            catch (Exception)
                            {

                            }
                            try
                            {
                                cls_Public.ServiceBelroro_Suprema.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_Suprema.Refresh();
                            }
                            catch (Exception)
                            {

                            }
                            try
                            {
                                cls_Public.ServiceBelroro_TrustOne.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_TrustOne.Refresh();
                            }
                            catch (Exception)
                            {

                            }
                            try
                            {
                                cls_Public.ServiceBelroro_Virdi.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_Virdi.Refresh();
                            }
                            catch (Exception)
                            {

                            }
                            try
                            {
                                cls_Public.ServiceBelroro_Timmy.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                cls_Public.ServiceBelroro_Timmy.Refresh();
                            }
                            catch (Exception)
                            {

                            }
                        }


                        break;
                    // The IIS site is looked up by name through Microsoft.Web.Administration. If
                    // no site has that name, site is null and both branches do nothing.
                    case "AdvanceWeb.dll":

                        var iis = new ServerManager();

                        var site = iis.Sites.FirstOrDefault(s => s.Name == "AdvanceWeb");
                        if (Start)
                        {
                            try
                            {
                                if (site != null && Running_Web)
                                {
                                    site.Start();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start AdvanceWeb=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                        }
                        else
                        {
                            try
                            {
                                if (site != null)
                                {
                                    // The site is marked for restart only if it was started when
                                    // the stop began.
                                    if (site.State == ObjectState.Started)
                                    {
                                        Running_Web = true;
                                    }
                                    site.Stop();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop AdvanceWeb=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                        }



                        break;
                    // Both software names share one branch that controls two services: TcpClient
                    // and Online.
                    case "Belroro.exe":
                    case "ZenlazaAdvance.exe":
                        if (Start)
                        {
                            try
                            {
                                if (Running_TcpClient)
                                {
                                    cls_Public.ServiceBelroro_TcpClient.Start();
                                    cls_Public.ServiceBelroro_TcpClient.Refresh();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceBelroro_TcpClient=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            try
                            {
                                if (Running_Online)
                                {
                                    cls_Public.ServiceBelroro_Online.Start();
                                    cls_Public.ServiceBelroro_Online.Refresh();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceBelroro_Online=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }
                        }
                        else
                        {

                            try
                            {
                                cls_Public.ServiceBelroro_TcpClient.Refresh();
                                if (cls_Public.ServiceBelroro_TcpClient.Status == ServiceControllerStatus.Running)
                                {
                                    Running_TcpClient = true;
                                }
                                cls_Public.ServiceBelroro_TcpClient.Stop();
                            }
                            catch (Exception ex)
                            {

                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_TcpClient=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            try
                            {
                                cls_Public.ServiceBelroro_Online.Refresh();
                                if (cls_Public.ServiceBelroro_Online.Status == ServiceControllerStatus.Running)
                                {
                                    Running_Online = true;
                                }
                                cls_Public.ServiceBelroro_Online.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Online=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            // These waits are not in their own try. A timeout here goes to the
                            // outer catch, which returns true unless the inner message contains
                            // "Access is denied".
                            cls_Public.ServiceBelroro_TcpClient.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                            cls_Public.ServiceBelroro_TcpClient.Refresh();
                            cls_Public.ServiceBelroro_Online.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                            cls_Public.ServiceBelroro_Online.Refresh();


                        }


                        break;
                    // Both software names share one branch that controls only the Online service.
                    case "ZenlazaClub.exe":
                    case "Zenlaza.exe":
                        if (Start)
                        {
                            try
                            {
                                if (Running_Online)
                                {
                                    cls_Public.ServiceBelroro_Online.Start();
                                    cls_Public.ServiceBelroro_Online.Refresh();
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceBelroro_Online=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                        }
                        else
                        {

                            try
                            {
                                cls_Public.ServiceBelroro_Online.Refresh();
                                if (cls_Public.ServiceBelroro_Online.Status == ServiceControllerStatus.Running)
                                {
                                    Running_Online = true;
                                }
                                cls_Public.ServiceBelroro_Online.Stop();
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceBelroro_Online=>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
                            }

                            cls_Public.ServiceBelroro_Online.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                            cls_Public.ServiceBelroro_Online.Refresh();


                        }


                        break;
                }

                // A software name that matches no case stops and starts nothing, and still returns
                // true.
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error in Function Start_Stop_Service=> " + ex.Message);
                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);

                // This check looks only at the inner exception, so an access error with no inner
                // exception still returns true.
                if (ex.InnerException?.Message.Contains("Access is denied") == true)
                {
                    return false;
                }
                return true;
            }




        }


        /// <summary>
        /// Stores the typed server address and runs all load checks again. The success message
        /// appears only if LoadProgram finished without setting IsError.
        /// </summary>
        private async void btn_ChIpServer_Click(object sender, EventArgs e)
        {

            cls_PublicClass.Change_ServerAddress(txt_IPSever.Text);
            await LoadProgram();

            if (!IsError)
            {
                MessageBox.Show("اتصال به سرور برقرار شد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }


        }

        private async void Form_Updator_Load(object sender, EventArgs e)
        {
            await LoadProgram();
        }


        /// <summary>
        /// Runs the start-up checks in order: software name, closing the running program, server
        /// path, local version, ODBC settings, then the server version. Each failing check disables
        /// the update panel, sets IsError, restores the cursor, shows a message and returns, so
        /// later checks depend on the earlier ones. IsError is reset at the start, so a new call
        /// such as a changed server address starts clean.
        /// </summary>
        private async Task LoadProgram()
        {
            IsError = false;
            UpdatePanel.Enabled = true;
            txt_IPSever.Text = cls_PublicClass.ServerAddress;

            this.Cursor = Cursors.WaitCursor;
            try
            {

                btn_Save.Enabled = false;
                btn_UpdateNoDownload.Enabled = false;

                //GetSoftware
                System.Diagnostics.Debug.WriteLine("Start Get Software Time=>" + DateTime.Now.ToLongTimeString());
                // When the call fails, Message "1" and "-1" select two fixed warnings. Any other
                // failure message is shown as it came.
                Response<string> resultSoftWare = await cls_PublicClass.GetSoftwareNameAsync();

                if (!resultSoftWare.IsSuccess && resultSoftWare.Message == "1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("اتصال به اینترنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                if (!resultSoftWare.IsSuccess && resultSoftWare.Message == "-1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ارتباط با سرور برای دریافت اطلاعات برقرار نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                if (!resultSoftWare.IsSuccess)
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(resultSoftWare.Message, "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                // Picks SoftwareName from the returned list. An empty result means no matching
                // program is installed, and the load stops below.
                cls_PublicClass.GetSoftwareNameForLstserver(resultSoftWare.ArryData);


                if (cls_PublicClass.SoftwareName == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("نرم افزار نصب نمی باشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }


                // The process name is the software name without its last extension. For example,
                // "App.exe" becomes "App". A name with no dot makes Substring throw, and the outer
                // catch handles it.
                string Processname = cls_PublicClass.SoftwareName.Substring(0, cls_PublicClass.SoftwareName.LastIndexOf('.'));

                try
                {
                    // Any process whose name matches, ignoring case, is killed so its files can be
                    // replaced. The try wraps the whole loop, so the first failed Kill also ends
                    // the loop for any later matches.
                    foreach (System.Diagnostics.Process Myproc in System.Diagnostics.Process.GetProcesses())
                    {
                        if (string.Equals(Myproc.ProcessName, Processname, StringComparison.OrdinalIgnoreCase))
                        {
                            Myproc.Kill();
                        }

                    }
                }
                catch (Exception ex)
                {
                    cls_WriteToFile.WriteToFileError("Error Function LoadProgram ( KillProgram ) =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);

                }

                // This only shows a note and does not stop the load.
                if (cls_PublicClass.CountMultiRunProgram(Processname, 0))
                {
                    MessageBox.Show("از بسته بودن برنامه مطمئن شوید", "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                }



                // Base URL for downloads: the updater server address, then the software name
                // without its extension, then "/". For example, "App.exe" gives ".../App/".
                // btn_Update_Click then adds "Update/App/" or "Update/Files/".
                cls_PublicClass.SoftwareAddress = cls_PublicClass.UpdatorServerAddress + cls_PublicClass.SoftwareName.Substring(0,
                              cls_PublicClass.SoftwareName.LastIndexOf('.')) + "/";


                System.Diagnostics.Debug.WriteLine("Start Get Software Time=>" + DateTime.Now.ToLongTimeString());
                cls_PublicClass.GetLocalVersion();

                if (cls_PublicClass.CurrentVersion == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ورژن نرم افزار نامشخص می باشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }

                #region check Odbc
                var Data = "<ODBC_DATA_KEY>";
                var Datakey = CryptLib.getHashSha256("<ODBC_KEY_PREFIX>" + Data + "<ODBC_KEY_SUFFIX>", 31);
                var odbc = cls_PublicClass.GetOdbc("belroro", Datakey, Data);
                // The ODBC result is read for every program, but it blocks the load only for this
                // one software name.
                if ((cls_PublicClass.SoftwareName == "BelroroAccess.exe") && odbc == false)
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ابتدا می بایست تنظیمات odb  را انجام دهید.", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }  
                #endregion
                // get new version
                System.Diagnostics.Debug.WriteLine("Start Get Version Time=>" + DateTime.Now.ToLongTimeString());
                Response<string> getNewVersionResult = await cls_PublicClass.GetNewVersionAsync(cls_PublicClass.SoftwareName);
                // The new version is read from cls_PublicClass.NewVersion after the call. The
                // Message codes "1" and "-1" have the same meaning as for the software name
                // request.
                if (cls_PublicClass.NewVersion == "" && getNewVersionResult.Message == "1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("اتصال به اینرتنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                if (cls_PublicClass.NewVersion == "" && getNewVersionResult.Message == "-1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ارتباط با سرور برای دریافت آخرین ورژن برقرار نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                if (cls_PublicClass.NewVersion == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ورژنی برای نرم افزار یافت نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }

                // The version labels are filled only after every check has passed. Until then they
                // keep their designer text.
                lblCurentVer.Text = cls_PublicClass.CurrentVersion;
                lblNewVer.Text = cls_PublicClass.NewVersion;



            }
            catch (Exception ex)
            {
                UpdatePanel.Enabled = false;
                IsError = true;
                System.Diagnostics.Debug.WriteLine("Error in Function LoadProgram=>" + Environment.NewLine + ex.Message);
                this.Cursor = Cursors.Default;
                cls_WriteToFile.WriteToFileError("Error in Function LoadProgram =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }

            this.Cursor = Cursors.Default;


        }


        /// <summary>
        /// Resets all shared counters and lists, so a repeated run starts from zero. It then stops
        /// the services on the UI thread and checks the version and the file list. The downloading,
        /// waiting and installing run on a background worker thread. If the service stop returns
        /// false or the file list fails, the update is abandoned, and after a stop the services are
        /// restarted.
        /// </summary>
        private async void btn_Update_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                StrMsg.Clear();
                CountUpdate = 0;
                Count = 0;
                downSize = 0;
                TotalDown = 0;
                progressBarDownload.Value = 0;
                FirstDown.Clear();
                ErrorComplete = false;
                // False only comes from the "Access is denied" case, and then nothing has been
                // downloaded yet.
                if (!Start_Stop_Service(false))
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("سرویس ها از طریق نرم افزار مجوز لازم جهت بروز رسانی را ندارند، لطفا بررسی نموده و دوباره اقدام به آپدیت نمایید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }

                // A failed connection check only shows a warning. The handler then carries on with
                // the steps below.
                if (!cls_PublicClass.CheckInternetConnection())
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("اتصال به اینرتنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                }

                btn_Update.Enabled = false;
                btn_UpdateNoDownload.Enabled = false;
                btn_OpenPrimarySoftware.Enabled = false;




                // If the version could not be read at load time, the request is tried once more
                // here.
                if (cls_PublicClass.NewVersion == "")
                {
                    await cls_PublicClass.GetNewVersionAsync(cls_PublicClass.SoftwareName);
                }

                if (cls_PublicClass.NewVersion == "")
                {
                    Start_Stop_Service(true);
                    MessageBox.Show("ورژنی برای نرم افزار یافت نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    this.Cursor = Cursors.Default;
                    btn_Update.Enabled = true;
                    btn_OpenPrimarySoftware.Enabled = true;
                    return;
                }

                // Server list of update files, giving each file's name and download size. It is
                // used below to choose the downloads and size the progress bar.
                Response<cls_BeforDownload> _Response = await cls_PublicClass.ListFileAsync(cls_PublicClass.SoftwareName);
                if (!_Response.IsSuccess)
                {
                    Start_Stop_Service(true);
                    cls_WriteToFile.WriteToFileError(_Response.Message, cls_PublicClass.LogPath_Error);

                    MessageBox.Show("خطا در دریافت لیست فایل", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    this.Cursor = Cursors.Default;
                    btn_Update.Enabled = true;
                    btn_OpenPrimarySoftware.Enabled = true;
                    return;
                }
                // A background thread so it cannot keep the process alive after the form closes.
                // It reaches the controls through Invoke and BeginInvoke.
                Thread childref = new Thread(new ThreadStart(() =>
                {
                    // Versions are compared as integers with their dots removed. For example,
                    // "2.1.5" becomes 215 and "2.1.6" becomes 216, so the newer one is larger. A
                    // version with any character that is not a digit, apart from dots, makes
                    // int.Parse throw.
                    int currentVersion = int.Parse(cls_PublicClass.CurrentVersion.Replace(".", ""));
                    int newVersion = int.Parse(cls_PublicClass.NewVersion.Trim().Replace(".", ""));
                    // Nothing newer on the server: the services are restarted and the user is told
                    // the program is up to date.
                    if (currentVersion >= newVersion)
                    {
                        Start_Stop_Service(true);
                        this.Invoke(new Action(() =>
                        {
                            this.Cursor = Cursors.Default;
                            lblCheck.Text = "درحال حاضر از آخرین نسخه نرم افزار بهرمند هستید";
                            btn_OpenPrimarySoftware.Enabled = true;
                        }));
                        MessageBox.Show("درحال حاضر از آخرین نسخه نرم افزار بهرمند هستید", "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        this.Invoke(new Action(() =>
                        {
                            lblCheck.Text = "نسخه جدید موجود است،در حال بروز رسانی . . .";
                            lblCurentVer.Text = cls_PublicClass.CurrentVersion;
                            lblNewVer.Text = cls_PublicClass.NewVersion;
                        }));

                        // A folder left from an earlier run is emptied, and the thread waits three
                        // seconds before new files are written into it.
                        if (!Directory.Exists(UpdatorPath))
                        {
                            Directory.CreateDirectory(UpdatorPath);
                        }
                        else
                        {
                            cls_PublicClass.deleteSubDirectory(UpdatorPath);
                            Thread.Sleep(3000);
                        }

                        string[] downLoadFile = new string[] { };
                        int downLoadFileCount = -1;

                        // App.zip is always counted in the total size and always downloaded. Any
                        // other .zip is used only if its name without ".zip" parses to a number
                        // above the local version. For example, with local 215, "216.zip" is taken
                        // and "215.zip" is not. Names that do not parse give 0 and are skipped.
                        foreach (var item in _Response.LstData)
                        {
                            if (item.FileName == "App.zip")
                            {
                                downSize = downSize + item.DownloadSize;
                            }
                            else
                            {
                                if (item.FileName.IndexOf(".zip") != -1)
                                {
                                    int fileCurrentVer = 0;
                                    int.TryParse(item.FileName.Replace(".zip", ""), out fileCurrentVer);
                                    if (fileCurrentVer != 0)
                                    {
                                        if (fileCurrentVer > currentVersion)
                                        {
                                            downLoadFileCount = downLoadFileCount + 1;
                                            // The array grows one slot at a time, and
                                            // downLoadFileCount is the index of the newest slot.
                                            Array.Resize(ref downLoadFile, downLoadFile.Length + 1);
                                            downLoadFile[downLoadFileCount] = item.FileName;
                                            downSize = downSize + item.DownloadSize;
                                        }

                                    }

                                }
                            }

                        }


                        // The extra download is App.zip, which the loop below starts last.
                        CountUpdate = downLoadFile.Length;
                        CountUpdate++;

                        this.Invoke(new Action(() =>
                        {
                            lblCount.Text = "0/" + CountUpdate.ToString();

                            TotalDown = Math.Round((downSize / 1024.0 / 1024.0), 3);
                            // The progress bar range is set only when there is something to
                            // download, using downSize cast to int.
                            if (downSize != 0)
                            {
                                lblBytesReceived.Text = "Downloaded " + 0.ToString() + " MB of " + TotalDown.ToString() + " MB";
                                progressBarDownload.Minimum = 0;
                                progressBarDownload.Maximum = (int)downSize;
                            }
                        }));

                        //Start Downloading the App
                        for (int i = 1; i <= CountUpdate; i++)
                        {
                            // All downloads are started without waiting, so they run at the same
                            // time. The last index fetches App.zip from Update/App/, and the
                            // others fetch the chosen numbered zips from Update/Files/ in list
                            // order. The fileName query entry is added so the progress and
                            // completion handlers know which file they are reporting.
                            using (var client = new WebClient())
                            {
                                client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadProgressChanged);
                                client.DownloadFileCompleted += new AsyncCompletedEventHandler(AsyncCompleted);
                                if (i == CountUpdate)
                                {
                                    var FileName = "App.zip";
                                    client.QueryString.Add("fileName", FileName);
                                    var sourcePath = cls_PublicClass.SoftwareAddress + "Update/App/" + FileName;
                                    var outputPath = UpdatorPath + FileName;

                                    client.DownloadFileAsync(new Uri(sourcePath), outputPath);
                                }
                                else
                                {
                                    var FileName = downLoadFile[i - 1];
                                    client.QueryString.Add("fileName", FileName);
                                    var sourcePath = cls_PublicClass.SoftwareAddress + "Update/Files/" + FileName;
                                    var outputPath = UpdatorPath + FileName;
                                    client.DownloadFileAsync(new Uri(sourcePath), outputPath);
                                }
                                newVersion--;
                            }

                        }

                        // Loops until every download has been counted or any download has failed.
                        // A failure is checked first, so it ends the wait even if the count would
                        // also be reached.
                        bool allDownloaded = false;
                        while (allDownloaded == false)
                        {
                            if (ErrorComplete)
                            {
                                break;
                            }
                            if (Count >= CountUpdate)
                            {
                                allDownloaded = true;

                                // After the last completion there is a ten-second pause before the
                                // final count is shown and installation begins.
                                Thread.Sleep(10000);
                                this.Invoke(new Action(() =>
                                {
                                    lblCount.Text = Count.ToString() + "/" + CountUpdate.ToString();

                                }));
                            }

                        }
                        // On a download failure nothing is extracted or copied. The services are
                        // restarted and the buttons are enabled again.
                        if (ErrorComplete)
                        {
                            Start_Stop_Service(true);
                            this.Invoke(new Action(() =>
                            {
                                this.Cursor = Cursors.Default;
                                btn_Update.Enabled = true;
                                btn_OpenPrimarySoftware.Enabled = true;
                            }));
                            MessageBox.Show("عملیات به دلیل خطا در شبکه متوقف گردید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                        else
                        {
                            // Installation continues on this worker thread, so ChkUpdateApp's
                            // Invoke calls are still needed.
                            DownloadCompleted();
                        }

                    }
                    this.Invoke(new Action(() =>
                    {
                        this.Cursor = Cursors.Default;
                    }));
                }))
                { IsBackground = true };
                childref.Start();



            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error Msg=> " + ex.ToString(), cls_PublicClass.LogPath_Error);

                MessageBox.Show("خطا رخ داده است، لطفا فایل لاگ بررسی شود", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Retries an update without downloading. It stops the services, then runs the copy, script
        /// and report steps on the folders already extracted in UpdatorPath. ExtractFile is not
        /// called, so the existing subfolders and Install folder are reused. ChkUpdateApp enables
        /// this button after a failed run.
        /// </summary>
        private void btn_UpdateNoDownload_Click(object sender, EventArgs e)
        {
            StrMsg.Clear();
            this.Cursor = Cursors.WaitCursor;
            if (!Start_Stop_Service(false))
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show("سرویس ها از طریق نرم افزار مجوز لازم جهت بروز رسانی را ندارند، لطفا بررسی نموده و دوباره اقدام به آپدیت نمایید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                return;
            }
            btn_OpenPrimarySoftware.Enabled = false;
            Thread childref = new Thread(new ThreadStart(() =>
            {
                CopyApp();
                RunScript();
                ChkUpdateApp();
                this.Invoke(new Action(() =>
                {
                    this.Cursor = Cursors.Default;
                }));
            }))
            { IsBackground = true };
            childref.Start();
        }

        /// <summary>
        /// Copies the installer files from the shared Install folder to a folder the user picks.
        /// Files whose path contains .db or .sql are left out, to match ChkUpdateApp's list. An
        /// existing file with the same name is deleted first. Each failure is collected and shown
        /// together in the error form.
        /// </summary>
        private void btn_Save_Click(object sender, EventArgs e)
        {
            try
            {
                StrMsg.Clear();
                string[] subFiles = Directory.GetFiles(Path.GetTempPath() + "SpUpdator\\Install");
                subFiles = subFiles.Where(a => !a.Contains(".db") && !a.Contains(".sql")).ToArray();

                FolderBrowserDialog fbd = new FolderBrowserDialog();
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    foreach (string file in subFiles)
                    {
                        try
                        {
                            // The file keeps its own name in the chosen folder.
                            string path = fbd.SelectedPath + "\\" + Path.GetFileName(file);
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                            File.Copy(file, path);
                        }
                        catch (Exception ex)
                        {
                            StrMsg.Add("خطا در ذخیره فایل" + Path.GetFileName(file) + Environment.NewLine + " متن خطا " + ex.ToString());
                            cls_WriteToFile.WriteToFileError(Environment.NewLine + "MSG=> " + ex.ToString(), cls_PublicClass.LogPath_Error);
                        }
                    }

                    if (StrMsg.Count > 0)
                    {
                        Form_ErrorMessage frmErr = new Form_ErrorMessage(StrMsg);
                        frmErr.ShowDialog();
                    }
                    else
                        MessageBox.Show("فایل ها با موفقیت ذخیره گردید .برای استفاده از ابزارها،آنها را نصب نمایید.", "ذخیره", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                }
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function btn_Save_Click =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }

        /// <summary>
        /// Starts the updated program from this application's base directory and then exits the
        /// updater. If starting it fails, the error is logged and the updater stays open.
        /// </summary>
        private void btn_OpenPrimarySoftware_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + cls_PublicClass.SoftwareName);
                Application.Exit();
            }
            catch (Exception ex)
            {

                cls_WriteToFile.WriteToFileError("Error in Function btn_OpenPrimarySoftware_Click =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }

        /// <summary>
        /// Empties the temp working folder when the form closes, then kills every process whose
        /// name starts with "Updater_V". One try covers both steps, so an error while deleting also
        /// skips the process loop.
        /// </summary>
        private void Form_Updator_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (Directory.Exists(UpdatorPath))
                {
                    cls_PublicClass.deleteSubDirectory(UpdatorPath);
                }


                foreach (System.Diagnostics.Process Myproc in System.Diagnostics.Process.GetProcesses())
                {
                    if (Myproc.ProcessName.StartsWith("Updater_V"))
                    {
                        Myproc.Kill();
                    }

                }
            }
            catch (Exception ex)
            {

                cls_WriteToFile.WriteToFileError("Error in Function Form_Updator_FormClosing =>" + Environment.NewLine + ex.ToString(), cls_PublicClass.LogPath_Error);
            }
        }
    }
}
