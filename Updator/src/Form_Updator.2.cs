using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Web.Administration;
using PrileTro;
using Microsoft.SqlServer.Management.Common;
using System.Threading.Tasks;

namespace Updator
{
    public partial class Form_Updator : Form
    {
        /// <summary>
        /// Number of files in the current download batch: each selected version zip plus one for
        /// App.zip. AsyncCompleted, timer_tick and the wait loop in btn_Update_Click compare _count
        /// against it, and DownloadCompleted does nothing while _count is below it.
        /// </summary>
        int _countUpdate = 0;
        /// <summary>
        /// Successful downloads finished so far in the current batch. AsyncCompleted increments it,
        /// and the background thread in btn_Update_Click polls it to decide when to install.
        /// btn_Update_Click resets it to 0.
        /// </summary>
        int _count = 0;
        /// <summary>
        /// User-facing error texts gathered by CopyApp and btn_Save_Click. A non-empty list makes
        /// ChkUpdateApp show Form_ErrorMessage and return before the new version is recorded. Each
        /// button handler clears it before it starts work.
        /// </summary>
        List<string> StrMsg = new List<string>();
        /// <summary>
        /// Last cumulative byte count seen for each downloading file, matched by file name.
        /// DownloadProgressChanged uses it so the progress bar gains only the bytes received since
        /// the previous event for that file, even though several files download at once.
        /// </summary>
        List<FirstDown> FirstDown = new List<FirstDown>();
        /// <summary>
        /// Each Running_ flag is set to true when Start_Stop_Service(false) stops a service that
        /// was running, and set back to false after Start_Stop_Service(true) starts it again. A
        /// service that was already stopped before the update therefore stays stopped afterwards.
        /// </summary>
        bool Running_Suprema = false;
        bool Running_Virdi = false;
        bool Running_TrustOne = false;
        bool Running_PushZKT = false;
        /// <summary>
        /// Set to true when the IIS site is stopped and to false when it is started. The start
        /// branch does not read this flag, unlike the service branches.
        /// </summary>
        bool Running_Web = false;
        bool Running_ZKT = false;
        bool Running_Public = false;
        bool Running_TcpClient = false;
        bool Running_Online = false;
        /// <summary>
        /// Read only in timer_tick, which stops the timer once enough zip files exist in SpUpdator.
        /// </summary>
        System.Timers.Timer timer;
        /// <summary>
        /// Sum of the server-reported sizes of every file selected for download, in bytes. It
        /// becomes the progress bar Maximum, so progress is counted in bytes across all files.
        /// </summary>
        private long DownSize = 0;
        /// <summary>
        /// DownSize converted to megabytes and rounded to three places for the label. For example,
        /// 5,767,168 bytes gives 5.5.
        /// </summary>
        private double TotalDown = 0;
        /// <summary>
        /// Set by AsyncCompleted when any download fails or its handler throws. The wait loop then
        /// stops, and the network error message is shown in place of installing.
        /// </summary>
        private bool ErrorComplete = false;
        /// <summary>
        /// Ends the wait loop in btn_Update_Click. Either the loop itself or timer_tick sets it.
        /// </summary>
        private bool IsCompleted = false;
        /// <summary>
        /// True when the last LoadProgram run hit any failure. btn_ChIpServer_Click reads it to
        /// decide whether to confirm the new server connection.
        /// </summary>
        bool IsError = false;

        public Form_Updator()
        {
            InitializeComponent();
        }

        //برای دانلود فایل ها
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // BeginInvoke moves the work onto the UI thread. Every read and write of FirstDown and
            // progressBar1 therefore happens on one thread, even while several downloads report
            // progress at once.
            this.BeginInvoke(new MethodInvoker(() => {
                // BytesReceived is the running total for this file, not the size of this chunk.
                // The code turns it into a double through its text form.
                var speed = Double.Parse(e.BytesReceived.ToString());
                var total = Double.Parse(e.TotalBytesToReceive.ToString());
                // Each WebClient gets a "fileName" query string entry before its download starts.
                // Reading it back here tells the handler which of the concurrent files raised the
                // event.
                var filename = ((WebClient)sender).QueryString["fileName"];
                var item = FirstDown.FirstOrDefault(a => a.FileName == filename);
                // The first event for a file adds its whole running total to the bar. Later events
                // add only the growth since the stored value. For events at 1,000, 4,000 and 9,000
                // bytes, the bar gains 1,000, then 3,000, then 5,000, so 9,000 in all.
                if (item == null)
                {
                    progressBar1.Value += int.Parse(Math.Truncate(speed).ToString());
                    FirstDown.Add(new FirstDown()
                    {
                        FileName = filename,
                        FileSize_Down = speed
                    });
                }
                else
                {
                    double size = speed - item.FileSize_Down;
                    progressBar1.Value += int.Parse(Math.Truncate(size).ToString()); ;
                    item.FileSize_Down = speed;
                }

                // The megabyte figure comes from the bar's own Value, so it shows the sum over all
                // files. A Value of 3,145,728 shows as 3.
                double dd = Math.Round((progressBar1.Value / 1024d / 1024d), 3);
                lblBytesReceived.Text = "Downloaded " + dd.ToString() + " MB of " + TotalDown.ToString() + " MB";
            }));
        }

        /// <summary>
        /// Raised once for each WebClient when its download ends, whether it succeeded or failed.
        /// It only updates the shared counters and flags; installing is left to the background
        /// thread that is waiting on them.
        /// </summary>
        private void AsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {

                // A failed download leaves _count unchanged and sets ErrorComplete. The waiting
                // thread then abandons the whole batch, so no file from a partial download is
                // installed.
                if (e.Error != null)
                {
                    cls_WriteToFile.WriteToFileError("Error in Function AsyncCompleted =>" + Environment.NewLine + e.Error.Message, PublicPublic.LogPath_Error);
                    var filename = ((WebClient)sender).QueryString["fileName"];

                    ErrorComplete = true;
                    return;
                }
                // Each success adds one toward _countUpdate. With two version zips and App.zip,
                // the label moves through 1/3, 2/3 and 3/3, and the wait loop ends at 3.
                _count++;
                // Invoke blocks this handler until the UI thread has written the label.
                this.Invoke(new Action(() => {
                    lblCount.Text = _count.ToString() + "/" + _countUpdate.ToString();
                }));
            }
            catch (Exception ex)
            {
                // An exception in the handler counts as a failed download, so the batch stops just
                // as it does for a download error.
                ErrorComplete = true;
                cls_WriteToFile.WriteToFileError("Error in Function AsyncCompleted =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }

        /// <summary>
        /// Runs the install phases in a fixed order. Copying has to come first, because RunScript
        /// and ChkUpdateApp read the SpUpdator\Install folder that ExtractFile creates and CopyApp
        /// fills.
        /// </summary>
        private void DownloadCompleted()
        {
            try
            {
                // Returns without doing anything until every file in the batch is counted as
                // downloaded.
                if (_count < _countUpdate)
                    return;

                // UpdateApp also restarts the stopped services, at the end of CopyApp, before any
                // SQL script runs.
                UpdateApp();

                RunScript();

                // ChkUpdateApp reads the StrMsg entries that CopyApp added to choose between the
                // success and failure outcome.
                ChkUpdateApp();

            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function UpdateCompleted =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }

        //جایگزین فایل ها
        private void UpdateApp()
        {
            // Extraction must finish before copying, because CopyApp walks the folders that the
            // archives unpack into. Errors are only logged, so DownloadCompleted still goes on to
            // the scripts and the check.
            try
            {
                //Insert or Update File
                ExtractFile();

                // Moves installer files into the shared Install folder, overlays the rest onto the
                // application folder, then restarts services.
                CopyApp();

            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function UpdateApp =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }

        /// <summary>
        /// Opens every file directly in SpUpdator as a zip archive and unpacks it into SpUpdator
        /// itself, so all archives merge into one tree. Existing files are overwritten, so when two
        /// archives hold the same path, the one extracted later wins; that order follows
        /// Directory.GetFiles. A missing SpUpdator folder makes GetFiles throw, and UpdateApp logs
        /// it.
        /// </summary>
        public void ExtractFile()
        {
            // Path.GetTempPath ends with a directory separator, so plain concatenation gives a
            // folder inside the temp directory.
            string[] subFiles = Directory.GetFiles(Path.GetTempPath() + "SpUpdator");
            string basePath = Path.GetTempPath() + "SpUpdator";

            // Each archive has its own try block. A corrupt archive, or one with an entry rejected
            // by GetEntryPath, is logged and skipped, and the remaining archives are still
            // extracted.
            foreach (string file in subFiles)
            {
                try
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (ZipArchive zip = new ZipArchive(fs))
                    {
                        // Entries with an empty Name are folder entries, whose FullName ends in a
                        // slash. They are created first, and only when the folder is not already
                        // there, so file entries that follow have a folder to land in.
                        zip.Entries.Where(o => o.Name == string.Empty && !Directory.Exists(Path.Combine(basePath, o.FullName)))
                            .ToList().ForEach(o =>
                            {
                                Directory.CreateDirectory(GetEntryPath(basePath, o.FullName));
                            });

                        // Only real file entries are written, and each replaces an existing file
                        // of the same path because overwrite is true.
                        zip.Entries.Where(o => o.Name != string.Empty).ToList().ForEach(e =>
                        {
                            e.ExtractToFile(GetEntryPath(basePath, e.FullName), true);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Takes the text after the last backslash as the archive name for the log
                    // line. An empty path logs an empty name.
                    string file_name = file != "" ? file.Substring(file.LastIndexOf("\\") + 1) : "";
                    cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Unzip file " + file_name + ")  =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                }
            }

            // Creates the shared Install folder even when no archive supplied one. CopyApp,
            // RunScript, ChkUpdateApp and btn_Save_Click all read it, and Directory.GetFiles would
            // throw if it were missing.
            if (!Directory.Exists(Path.GetTempPath() + "SpUpdator\\Install"))
            {
                Directory.CreateDirectory(Path.GetTempPath() + "SpUpdator\\Install");
            }
        }

        /// <summary>
        /// Resolves an archive entry name against the extraction folder and refuses any result
        /// outside it. With base C:\T\SpUpdator and entry ..\x.dll, the full path C:\T\x.dll does
        /// not start with C:\T\SpUpdator\, so an IOException is thrown. ExtractFile's per-archive
        /// catch logs it and skips the rest of that archive.
        /// </summary>
        private static string GetEntryPath(string basePath, string entryName)
        {
            // The trailing separator matters. Without it, a sibling folder such as SpUpdatorX
            // would pass the prefix test. Comparison ignores case, as Windows paths do.
            string fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(fullBase, entryName));
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Entry is outside the target directory: " + entryName);
            return fullPath;
        }

        /// <summary>
        /// Works in two passes over the folders that extraction produced. The first pass moves each
        /// folder's Install files into the shared SpUpdator\Install. The second pass copies each
        /// remaining folder's contents over the updater's base directory. Errors are caught per
        /// folder, logged and, in the second pass, added to StrMsg, so one folder's failure does
        /// not stop the others.
        /// </summary>
        public void CopyApp()
        {
            string[] Directories = Directory.GetDirectories(Path.GetTempPath() + "SpUpdator");
            foreach (string SubDirectory in Directories)
            {
                try
                {
                    if (Directory.Exists(SubDirectory + "\\Install"))
                    {
                        // Only files directly inside a package's Install folder are moved; any
                        // folders nested under it stay where they are.
                        string[] files = Directory.GetFiles(SubDirectory + "\\Install");

                        foreach (string file in files)
                        {
                            // Picks a free name in the shared folder by adding a numbered suffix.
                            // If setup.exe and setup(1).exe already exist, the file is moved as
                            // setup(2).exe. The counter starts again at 1 for each file.
                            int count = 1;
                            string fileNameOnly = Path.GetFileNameWithoutExtension(file);
                            string extension = Path.GetExtension(file);
                            string path = Path.GetTempPath() + "SpUpdator\\Install\\" + fileNameOnly + extension;
                            while (File.Exists(path))
                            {
                                string tempFileName = fileNameOnly + "(" + count++ + ")";
                                path = Path.GetTempPath() + "SpUpdator\\Install\\" + tempFileName + extension;
                            }
                            // The file is moved, not copied, so it leaves the package folder
                            // before the copy pass. CopyDirectory also skips folders named
                            // Install.
                            File.Move(file, path);
                        }
                    }


                }
                catch (Exception ex)
                {
                    string file_name = SubDirectory != "" ? SubDirectory.Substring(SubDirectory.LastIndexOf("\\") + 1) : "";
                    cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Copy File Install => " + file_name + ")  =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                }
            }

            // Directories are sorted by name, so when two folders hold the same relative file, the
            // folder that sorts later is copied later and its file is the one left in place.
            Directories = Directories.OrderBy(a => a).ToArray();
            foreach (string SubDirectory in Directories)
            {
                try
                {
                    // Skips any folder whose full path contains the text Install. That includes
                    // the shared SpUpdator\Install folder, whose contents are meant for RunScript
                    // and btn_Save_Click rather than the application folder.
                    if (SubDirectory.Contains("Install"))
                    {
                        continue;
                    }

                    string FullDirectory = SubDirectory;
                    DirectoryInfo sourceDirectory = new System.IO.DirectoryInfo(FullDirectory);
                    // The target is the updater's own base directory. The application being
                    // updated is expected there too, since btn_OpenPrimarySoftware_Click starts it
                    // from the same place.
                    DirectoryInfo destinationDirectory = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    CopyDirectory(sourceDirectory, destinationDirectory);
                }
                catch (Exception ex)
                {
                    string strMsg = "";
                    string file_name = "";

                    // For this one HResult, the file name is cut from the exception message,
                    // between the last backslash and the first quote followed by a space. A
                    // message holding 'C:\App\Foo.exe' gives Foo.exe. When the name is the single
                    // library checked here, continue skips both the log and the StrMsg entry.
                    if (ex.HResult == -2147024864)
                    {
                        var start = ex.Message.LastIndexOf("\\") + 1;
                        var end = ex.Message.IndexOf("' ");
                        file_name = ex.Message.Substring(start, end - start);
                        if (file_name == "Newtonsoft.Json.dll")
                            continue;

                        // The text added to StrMsg names the file from the message rather than the
                        // folder.
                        strMsg = "فایل / برنامه " + file_name + "  درحال اجرا می باشد";
                    }
                    else
                    {
                        // Any other error is recorded with the name of the folder being copied and
                        // the full exception text.
                        file_name = SubDirectory != "" ? SubDirectory.Substring(SubDirectory.LastIndexOf("\\") + 1) : "";
                        strMsg = "Error in Function UpdateApp(Copy All File App => " + file_name + ")  =>" + Environment.NewLine + ex.ToString();
                    }

                    // The full exception goes to the log in both branches, while StrMsg holds the
                    // text the user will see.
                    cls_WriteToFile.WriteToFileError(ex.ToString(), PublicPublic.LogPath_Error);
                    StrMsg.Add(strMsg);
                }
            }

            // Restarts the services that Start_Stop_Service(false) stopped, whether or not the
            // copy had errors. On the no-download path, nothing was stopped in that run, so only
            // services still flagged from an earlier stop are started.
            Start_Stop_Service(true);
        }

        /// <summary>
        /// Runs each file in the shared Install folder whose extension is exactly .sql, in
        /// Directory.GetFiles order. The extension test is case-sensitive, so a file ending in .SQL
        /// is not run. Each file has its own try block, so one failing script does not stop the
        /// rest.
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

                        // The static overload catches and logs its own SQL errors, so this catch
                        // mostly sees failures to open or read the file.
                        RunScript(script);
                    }
                    catch (Exception ex)
                    {
                        string file_name = file != "" ? file.Substring(file.LastIndexOf("\\") + 1) : "";
                        cls_WriteToFile.WriteToFileError("Error in Function UpdateApp(Unzip file " + file_name + ")  =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                    }
                }
            }
        }

        /// <summary>
        /// Decides the outcome shown to the user and whether the new version is recorded. It runs
        /// on the background download thread and also on the UI thread from
        /// btn_UpdateNoDownload_Click, which is why every control change goes through Invoke.
        /// </summary>
        private void ChkUpdateApp()
        {
            string[] subFiles = Directory.GetFiles(Path.GetTempPath() + "SpUpdator\\Install");
            // Files whose path contains .db or .sql anywhere are excluded. What remains are
            // installer files the user is expected to save and install by hand.
            subFiles = subFiles.Where(a => !a.Contains(".db") && !a.Contains(".sql")).ToArray();

            // Failure path: the collected messages are shown, Save is enabled when installer files
            // exist, and the no-download retry is enabled. The method returns before
            // SetCurrentVersion, so the stored version stays as it was and the update can be
            // retried.
            if (StrMsg.Count > 0)
            {
                Form_ErrorMessage frmErr = new Form_ErrorMessage(StrMsg);
                frmErr.ShowDialog();
                this.Invoke(new Action(() =>
                {
                    if (subFiles.Length > 0)
                    {
                        btn_Save.Enabled = true;
                    }
                    btn_UpdateNoDownload.Enabled = true;
                    lblCheck.Text = "بروزرسانی نرم افزار با خطا همراه گردید. برای تکمیل بروزرسانی لازم است موارد را بررسی نموده و دکمه بروزرسانی بدون دانلود را انتخاب نمایید. ";
                }));
                // Shows the text that the Invoke above has just put into lblCheck.
                MessageBox.Show(lblCheck.Text, "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                return;
            }

            // Success path: there is nothing left to retry, so the no-download button is disabled.
            this.Invoke(new Action(() => { btn_UpdateNoDownload.Enabled = false; }));
            // When installer files remain, Save is enabled and the message asks the user to save
            // and install them. Otherwise a plain success message is shown.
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
                    lblCheck.Text = "بروزرسانی  نرم افزار با موفقیت انجام گردید.";
                }));
            }

            MessageBox.Show(lblCheck.Text, "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);


            // Records the version shown in lblNewVer as current. Only the error-free path reaches
            // this point. The label is filled by LoadProgram and again by the download thread.
            PublicPublic.SetCurrentVersion(lblNewVer.Text);
        }

        /// <summary>
        /// Copies a folder tree into the destination, replacing files that already exist, and
        /// recurses into subfolders. Any subfolder whose name contains Install is skipped at every
        /// level, so installer material never lands in the application folder.
        /// </summary>
        public void CopyDirectory(DirectoryInfo source, DirectoryInfo destination)
        {
            if (!destination.Exists)
            {
                destination.Create();
            }

            // Copy all files.
            Array.ForEach(Directory.GetFiles(source.FullName), originalFileLocation =>
            {
                FileInfo fileToCopy = new FileInfo(originalFileLocation);
                // The destination path swaps the source root for the destination root inside the
                // file's full path. The source folder's contents therefore land directly in the
                // destination root, not in a copy of the source folder.
                FileInfo fileToPaste = new FileInfo(originalFileLocation.Replace(source.FullName, destination.FullName));

                // Existing files are overwritten. For new files the parent folder is created
                // first, then the file is copied without overwrite.
                if (fileToPaste.Exists)
                    fileToCopy.CopyTo(fileToPaste.FullName, true);
                else
                {
                    Directory.CreateDirectory(fileToPaste.DirectoryName);
                    fileToCopy.CopyTo(fileToPaste.FullName, false);
                }
            });

            // Copy all directories.
            foreach (var directory in source.GetDirectories())
            {
                // Subfolders keep their names under the destination, and recursion goes one level
                // deeper.
                string destinationPath = Path.Combine(destination.FullName, directory.Name);
                if (!directory.Name.Contains("Install"))
                    CopyDirectory(directory, new DirectoryInfo(destinationPath));
            }
        }

        /// <summary>
        /// Stops (Start false) or restarts (Start true) the Windows services or IIS site linked to
        /// PublicPublic.SoftwareName. A name that matches no case does nothing and returns true.
        /// Each service has its own try/catch that logs and moves on, so the method returns false
        /// only when an exception reaches the outer catch and its inner exception message contains
        /// "Access is denied". btn_Update_Click aborts the update on false.
        /// </summary>
        public bool Start_Stop_Service(bool Start)
        {
            try
            {
                // The software name was set by LoadProgram. Five groups of names are matched
                // below, each with its own set of services.
                string sname = PublicPublic.SoftwareName;
                switch (sname)
                {
                    // The first name controls six services, each handled separately in the same
                    // way.
                    case "MehrAccess.exe":
                        #region MehrAccess.exe
                        if (Start == true)
                        {
                            #region Suprema
                            try
                            {
                                // A service is started only when it is stopped and its flag shows
                                // this class stopped it. A service the user had stopped before the
                                // update stays stopped.
                                if (PublicPublic.ServiceMehr_Suprema.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Suprema == true)
                                    {
                                        PublicPublic.ServiceMehr_Suprema.Start();

                                        // Refresh clears the controller's cached status, so later
                                        // reads of Status query the service again. The flag is
                                        // cleared so a second restart call does nothing.
                                        PublicPublic.ServiceMehr_Suprema.Refresh();
                                        Running_Suprema = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Suprema=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region TrustOne
                            try
                            {
                                if (PublicPublic.ServiceMehr_TrustOne.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_TrustOne == true)
                                    {
                                        PublicPublic.ServiceMehr_TrustOne.Start();

                                        PublicPublic.ServiceMehr_TrustOne.Refresh();
                                        Running_TrustOne = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_TrustOne=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Virdi
                            try
                            {
                                if (PublicPublic.ServiceMehr_Virdi.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Virdi == true)
                                    {
                                        PublicPublic.ServiceMehr_Virdi.Start();

                                        PublicPublic.ServiceMehr_Virdi.Refresh();
                                        Running_Virdi = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Virdi=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region ZKT
                            try
                            {
                                if (PublicPublic.ServiceMehr_ZKT.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_ZKT == true)
                                    {
                                        PublicPublic.ServiceMehr_ZKT.Start();

                                        PublicPublic.ServiceMehr_ZKT.Refresh();
                                        Running_ZKT = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_ZKT=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region PushZKT
                            try
                            {
                                if (PublicPublic.ServiceMehr_PushZKT.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_PushZKT == true)
                                    {
                                        PublicPublic.ServiceMehr_PushZKT.Start();

                                        PublicPublic.ServiceMehr_PushZKT.Refresh();
                                        Running_PushZKT = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_PushZKT=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Public
                            try
                            {
                                if (PublicPublic.ServiceMehr_Public.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Public == true)
                                    {
                                        PublicPublic.ServiceMehr_Public.Start();

                                        PublicPublic.ServiceMehr_Public.Refresh();
                                        Running_Public = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Public=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion
                        }
                        else
                        {
                            #region Suprema
                            // Stop branch: only services that are currently running are stopped,
                            // and each one's flag records that it needs restarting.
                            try
                            {
                                if (PublicPublic.ServiceMehr_Suprema.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Suprema.Stop();
                                    PublicPublic.ServiceMehr_Suprema.Refresh();
                                    Running_Suprema = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Suprema=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region TrustOne
                            try
                            {
                                if (PublicPublic.ServiceMehr_TrustOne.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_TrustOne.Stop();
                                    PublicPublic.ServiceMehr_TrustOne.Refresh();
                                    Running_TrustOne = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_TrustOne=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Virdi
                            try
                            {
                                if (PublicPublic.ServiceMehr_Virdi.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Virdi.Stop();
                                    PublicPublic.ServiceMehr_Virdi.Refresh();
                                    Running_Virdi = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Virdi=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region ZKT
                            try
                            {
                                if (PublicPublic.ServiceMehr_ZKT.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_ZKT.Stop();
                                    PublicPublic.ServiceMehr_ZKT.Refresh();
                                    Running_ZKT = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_ZKT=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region PushZKT
                            try
                            {
                                if (PublicPublic.ServiceMehr_PushZKT.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_PushZKT.Stop();
                                    PublicPublic.ServiceMehr_PushZKT.Refresh();
                                    Running_PushZKT = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_PushZKT=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Public
                            try
                            {
                                if (PublicPublic.ServiceMehr_Public.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Public.Stop();
                                    PublicPublic.ServiceMehr_Public.Refresh();
                                    Running_Public = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Public=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion
                        }
                        #endregion
                        break;
                    // The IIS case looks up the site by its fixed name through ServerManager. If
                    // no site has that name, curSite is null and both branches do nothing. An
                    // exception while creating ServerManager or reading Sites is outside the inner
                    // try blocks and reaches the outer catch.
                    case "AdvanceWeb.dll":
                        #region AdvanceWeb.dll
                        ServerManager iisManager = new ServerManager();
                        var vvv = iisManager.Sites;
                        var curSite = vvv.FirstOrDefault(s => s.Name == "AdvanceWeb");
                        if (Start == true)
                        {
                            try
                            {
                                // Starts the site whenever it is stopped, without checking
                                // Running_Web.
                                if (curSite != null && curSite.State == ObjectState.Stopped)
                                {
                                    curSite.Start();
                                    Running_Web = false;
                                }

                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start AdvanceWeb=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }

                        }
                        else
                        {
                            try
                            {
                                // The site is stopped only while it is in the Started state.
                                if (curSite != null && curSite.State == ObjectState.Started)
                                {
                                    curSite.Stop();
                                    Running_Web = true;
                                }

                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop AdvanceWeb=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }

                        }
                        #endregion
                        break;
                    // These two names share the same pair of services, handled with the same flag
                    // rules as above.
                    case "Mehr.exe":
                    case "ZenlazaAdvance.exe":
                        #region Mehr.exe , ZenlazaAdvance.exe 
                        if (Start == true)
                        {
                            #region TcpClient
                            try
                            {
                                if (PublicPublic.ServiceMehr_TcpClient.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_TcpClient == true)
                                    {
                                        PublicPublic.ServiceMehr_TcpClient.Start();

                                        PublicPublic.ServiceMehr_TcpClient.Refresh();
                                        Running_TcpClient = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_TcpClient=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Online
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Online == true)
                                    {
                                        PublicPublic.ServiceMehr_Online.Start();

                                        PublicPublic.ServiceMehr_Online.Refresh();
                                        Running_Online = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion
                        }
                        else
                        {
                            #region TcpClient
                            try
                            {
                                if (PublicPublic.ServiceMehr_TcpClient.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_TcpClient.Stop();
                                    PublicPublic.ServiceMehr_TcpClient.Refresh();
                                    Running_TcpClient = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_TcpClient=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                            #region Online
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Online.Stop();
                                    PublicPublic.ServiceMehr_Online.Refresh();
                                    Running_Online = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                            #endregion

                        }

                        #endregion
                        break;
                    // This name and the next each control only the single Online service.
                    case "ZenlazaClub.exe":
                        #region ZenlazaClub.exe
                        if (Start == true)
                        {
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Online == true)
                                    {
                                        PublicPublic.ServiceMehr_Online.Start();

                                        PublicPublic.ServiceMehr_Online.Refresh();

                                        Running_Online = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                        }
                        else
                        {
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Online.Stop();
                                    PublicPublic.ServiceMehr_Online.Refresh();
                                    Running_Online = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                        }

                        #endregion
                        break;
                    case "Zenlaza.exe":
                        #region Zenlaza.exe
                        if (Start == true)
                        {
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Stopped)
                                {
                                    if (Running_Online == true)
                                    {
                                        PublicPublic.ServiceMehr_Online.Start();

                                        PublicPublic.ServiceMehr_Online.Refresh();

                                        Running_Online = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Start ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                        }
                        else
                        {
                            try
                            {
                                if (PublicPublic.ServiceMehr_Online.Status == ServiceControllerStatus.Running)
                                {
                                    PublicPublic.ServiceMehr_Online.Stop();
                                    PublicPublic.ServiceMehr_Online.Refresh();
                                    Running_Online = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service=> Stop ServiceMehr_Online=>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                            }
                        }
                        #endregion
                        break;
                }

                // Reached after any case, including a name that matched no case.
                return true;
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function Start_Stop_Service =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                // With no inner exception, the null-conditional expression is null and
                // GetValueOrDefault gives false, so the method returns true and the update goes
                // on.
                if ((ex.InnerException?.Message.Contains("Access is denied")).GetValueOrDefault())
                {
                    return false;
                }
                return true;
            }

        }

        /// <summary>
        /// Runs one script text through SMO against the database in PublicPublic.SqlConnection,
        /// inside one transaction. SMO's ServerConnection.ExecuteNonQuery accepts scripts split
        /// into batches by GO lines, which a plain SqlCommand does not. Errors are logged and never
        /// rethrown, so a caller cannot tell whether the script succeeded. Disconnect in finally
        /// runs whether or not the connection was created.
        /// </summary>
        public static void RunScript(string script)
        {
            ServerConnection conn = null;
            try
            {
                conn = new ServerConnection(new SqlConnection(PublicPublic.SqlConnection));
                Server server = new Server(conn);
                conn.BeginTransaction();
                server.ConnectionContext.ExecuteNonQuery(script);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {

                // When there is an inner exception, only its message is logged. Otherwise the full
                // outer exception is logged.
                if (ex.InnerException != null)
                {
                    cls_WriteToFile.WriteToFileError(ex.InnerException.Message, PublicPublic.LogPath_Error);
                }
                else
                {
                    cls_WriteToFile.WriteToFileError(Environment.NewLine + "MSG=> " + ex.ToString(), PublicPublic.LogPath_Error);

                }
            }
            finally
            {
                conn?.Disconnect();
            }
        }

        /// <summary>
        /// Sends a HEAD request and returns the HTTP status. HttpWebRequest.GetResponse throws a
        /// WebException for error statuses, so a missing file surfaces as an exception rather than
        /// as a returned code.
        /// </summary>
        public HttpStatusCode existFileOnServer(string Url)
        {
            var request = WebRequest.CreateHttp(Url);
            request.Method = "HEAD";
            var response = (HttpWebResponse)request.GetResponse();
            return response.StatusCode;
        }

        private async void btn_ChIpServer_Click(object sender, EventArgs e)
        {
            // Saves the typed address first, so the LoadProgram run that follows queries the new
            // server. LoadProgram then copies PublicPublic.ServerAddress back into the text box.
            PublicPublic.Change_ServerAddress(txt_IPSever.Text);

            await LoadProgram();

            // LoadProgram resets IsError at its start, so this confirmation reflects only the
            // reload just done.
            if (IsError == false)
            {
                MessageBox.Show("اتصال به سرور برقرار شد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }
        }

        /// <summary>
        /// System.Timers.Timer raises this on a pool thread. Once SpUpdator holds at least
        /// _countUpdate zip files, it stops the timer, treats the batch as finished and sets
        /// IsCompleted so the wait loop in btn_Update_Click ends. The label update goes through
        /// Invoke.
        /// </summary>
        private void timer_tick(object source, System.Timers.ElapsedEventArgs e)
        {
            if (Directory.GetFiles(Path.GetTempPath() + "SpUpdator", "*.zip").Length >= _countUpdate)
            {
                IsCompleted = true;
                timer.Enabled = false;
                timer.Stop();
                // Sets the completed count to the batch size directly, so the label shows, for
                // example, 3/3 even if not every completion event has arrived yet.
                _count = _countUpdate;

                this.Invoke(new Action(() =>
                {
                    lblCount.Text = _count.ToString() + "/" + _countUpdate.ToString();
                }));
                return;
            }
        }



        /// <summary>
        /// Runs the same checks as a server change, as soon as the form loads.
        /// </summary>
        private async void Form_Updator_Load(object sender, EventArgs e)
        {
            await LoadProgram();
        }

        /// <summary>
        /// Checks run in order: software name from the server, killing that program's processes,
        /// building the download base USA, reading the local version, a check that applies to one
        /// software name, then the server's newest version. Every failure disables UpdatePanel,
        /// sets IsError, restores the cursor, shows a message and returns. On success the version
        /// labels are filled.
        /// </summary>
        private async Task LoadProgram()
        {
            // Clears the previous outcome and re-enables the panel, so a retry after a server
            // change can succeed.
            IsError = false;
            UpdatePanel.Enabled = true;
            txt_IPSever.Text = PrileTro.PublicPublic.ServerAddress;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Save and no-download are disabled until an update run enables them again through
                // ChkUpdateApp.
                btn_Save.Enabled = false;
                btn_UpdateNoDownload.Enabled = false;

                Response<string> _ResponseTemp = await PublicPublic.GetSoftwareNameAsync();
                // The Message codes "1" and "-1" select two fixed warnings. Any other failed
                // response shows its own Message text.
                if (!_ResponseTemp.IsSuccess && _ResponseTemp.Message == "1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("اتصال به اینرتنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                else if (!_ResponseTemp.IsSuccess && _ResponseTemp.Message == "-1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ارتباط با سرور برای دریافت اطلاعات برقرار نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                else if (!_ResponseTemp.IsSuccess)
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(_ResponseTemp.Message, "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }

                // Sets PublicPublic.SoftwareName from the server's data. An empty result means the
                // program is not installed here.
                PublicPublic.GetSoftwareNameForLstserver(_ResponseTemp.ResponseData1);

                if (PublicPublic.SoftwareName == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("نرم افزار نصب نمی باشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                // The process match uses the software name without its extension, so "App.exe"
                // gives "App". A name with no dot makes Substring throw, and the outer catch turns
                // that into the failed state.
                var txtrun = PublicPublic.SoftwareName.Substring(0, PublicPublic.SoftwareName.LastIndexOf('.'));
                try
                {
                    // Kills every process whose name contains the text, so "App" also matches
                    // "AppHelper". The try block wraps the whole loop, so one failed Kill ends the
                    // loop and later matches are left running.
                    foreach (var item in Process.GetProcesses())
                    {
                        if (item.ProcessName.Contains(txtrun))
                        {
                            item.Kill();
                        }
                    }
                }
                catch (Exception ex)
                {
                    cls_WriteToFile.WriteToFileError("Error Function LoadProgram ( KillProgram ) =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                }
                // When PublicClass.CountMultiRunProgram returns true, an information box asks the
                // user to make sure the program is closed. Loading continues either way.
                if (PublicClass.CountMultiRunProgram(txtrun, 0))
                    MessageBox.Show("از بسته بودن برنامه مطمئن شوید", "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);

                // USA is the updater server address plus the software name without its extension
                // plus a slash. For base B and "App.exe", App.zip is later fetched from B +
                // "App/Update/App/App.zip" and version zips from B + "App/Update/Files/".
                PublicPublic.USA = PublicPublic.UpdatorServerAddress + PublicPublic.SoftwareName.Substring(0, PublicPublic.SoftwareName.LastIndexOf('.')) + "/";

                // Fills PublicPublic.CurrentVersion. An empty value stops loading, because the
                // download thread parses it as a number.
                PublicPublic.GetLocalVersion();
                if (PublicPublic.CurrentVersion == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ورژن نرم افزار نامشخص می باشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }

                #region check Odbc
                // CryptLib.getHashSha256 derives Datakey from Data wrapped in constant text. Data,
                // Datakey and "mehr" are passed to PublicPublic.GetOdbc. The result blocks loading
                // only for the one software name tested below; every other name ignores it.
                var Data = "<ODBC_DATA_KEY>";
                var Datakey = CryptLib.getHashSha256("<ODBC_KEY_PREFIX>" + Data + "<ODBC_KEY_SUFFIX>", 31);
                var odbc = PublicPublic.GetOdbc("mehr", Datakey, Data);
                if ((PublicPublic.SoftwareName == "MehrAccess.exe") && odbc == false)
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ابتدا می بایست تنظیمات odb  را انجام دهید.", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }  
                #endregion

                // Success is judged by PublicPublic.NewVersion after the call, not by IsSuccess.
                // The Message codes "1" and "-1" choose the warning, as for the software-name
                // request.
                Response<string> _Response = await PublicPublic.GetNewVersionAsync(PublicPublic.SoftwareName);
                if (PublicPublic.NewVersion == "" && _Response.Message == "1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("اتصال به اینرتنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                else if (PublicPublic.NewVersion == "" && _Response.Message == "-1")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ارتباط با سرور برای دریافت آخرین ورژن برقرار نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                else if (PublicPublic.NewVersion == "")
                {
                    UpdatePanel.Enabled = false;
                    IsError = true;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("ورژنی برای نرم افزار یافت نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }


                // lblNewVer.Text is what ChkUpdateApp later saves as the current version after a
                // successful update.
                lblCurentVer.Text = PublicPublic.CurrentVersion;
                lblNewVer.Text = PublicPublic.NewVersion;
            }
            catch (Exception ex)
            {
                // An unexpected exception leaves the same disabled, failed state as the checks
                // above, but it is only logged and no message box is shown.
                UpdatePanel.Enabled = false;
                IsError = true;
                this.Cursor = Cursors.Default;
                cls_WriteToFile.WriteToFileError("Error in Function LoadProgram =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
            // Restores the cursor on the success and exception paths. The early returns restore it
            // themselves.
            this.Cursor = Cursors.Default;

        }

        /// <summary>
        /// Resets every per-run counter and flag, stops the related services, checks the connection
        /// and the server version, and fetches the file list. The rest then runs on a background
        /// thread. This catch covers only the steps before the thread starts; exceptions inside the
        /// thread are not caught here.
        /// </summary>
        private async void btn_Update_Click(object sender, EventArgs e)
        {
            try
            {
                StrMsg.Clear();
                _countUpdate = 0;
                _count = 0;
                DownSize = 0;
                TotalDown = 0;
                ErrorComplete = false;
                IsCompleted = false;
                FirstDown.Clear();

                // False means an access-denied error reached Start_Stop_Service, so the update is
                // abandoned before anything is downloaded.
                if (Start_Stop_Service(false) == false)
                {
                    MessageBox.Show("سرویس ها از طریق نرم افزار مجوز لازم جهت بروزرسانی را ندارند، لطفا بررسی نموده و دوباره اقدام به آپدیت نمایید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
                if (!PublicPublic.CheckInternetConnection())
                {
                    MessageBox.Show("اتصال به اینرتنت را برقرار کنید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    this.Invoke(new Action(() => { this.Cursor = Cursors.Default; btn_Update.Enabled = true; }));
                    return;
                }

                Cursor = Cursors.WaitCursor;
                btn_Update.Enabled = false;
                btn_UpdateNoDownload.Enabled = false;

                // Asks the server again only when LoadProgram left NewVersion empty. If it is
                // still empty, the update stops here.
                if (PublicPublic.NewVersion == "")
                {
                    await PublicPublic.GetNewVersionAsync(PublicPublic.SoftwareName);
                }
                if (PublicPublic.NewVersion == "")
                {
                    MessageBox.Show("ورژنی برای نرم افزار یافت نشد", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    this.Cursor = Cursors.Default;
                    btn_Update.Enabled = true;
                    return;
                }

                #region کل فایل ها
                // Each item in the list carries the FileName and DownloadSize used below to choose
                // files and size the progress bar.
                Response<cls_BeforDownload> _Response = await PublicPublic.ListFileAsync(PublicPublic.SoftwareName);
                if (!_Response.IsSuccess)
                {
                    cls_WriteToFile.WriteToFileError(_Response.Message, PublicPublic.LogPath_Error);
                    MessageBox.Show("خطا در دریافت لیست فایل", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    this.Cursor = Cursors.Default;
                    btn_Update.Enabled = true;
                    return;
                }
                // A background thread is used because the wait loop below blocks until every
                // download finishes. Marking it IsBackground keeps it from holding the process
                // open on exit, and every control change goes through Invoke.
                new Thread(() =>
                {
                    // Versions are compared as integers after the dots are removed. "1.2.3"
                    // becomes 123 and "1.3.0" becomes 130, so 123 >= 130 is false and the update
                    // continues.
                    int CurrentVersion = int.Parse(PublicPublic.CurrentVersion.Replace(".", ""));
                    int NV = int.Parse(PublicPublic.NewVersion.Trim().Replace(".", ""));
                    // When the local version is already current, only a message is shown and
                    // nothing is downloaded.
                    if (CurrentVersion >= NV)
                    {
                        this.Invoke(new Action(() => lblCheck.Text = "درحال حاضر از آخرین نسخه نرم افزار بهرمند هستید"));
                        MessageBox.Show("درحال حاضر از آخرین نسخه نرم افزار بهرمند هستید", "اطلاع", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {

                        this.Invoke(new Action(() =>
                        {
                            lblCheck.Text = "نسخه جدید موجود است،در حال بروز رسانی . . .";
                            lblCurentVer.Text = PublicPublic.CurrentVersion;
                            lblNewVer.Text = PublicPublic.NewVersion;
                        }));

                        #region Folder
                        // SpUpdator is created, or emptied with deleteSubDirectory, before the
                        // download, so ExtractFile and CopyApp see only this run's files.
                        if (!Directory.Exists(Path.GetTempPath() + "SpUpdator"))
                        {
                            Directory.CreateDirectory(Path.GetTempPath() + "SpUpdator");
                        }
                        else
                        {
                            PublicPublic.deleteSubDirectory(Path.GetTempPath() + "SpUpdator");
                            Thread.Sleep(3000);
                        }
                        #endregion

                        #region Download

                        var DownLoadLink = new string[] { };
                        int count = -1;
                        // App.zip adds its size but does not join the list, because it is always
                        // fetched last. Any other name containing .zip is parsed as a version
                        // number without dots and kept only when it is above the local version.
                        // With local 123, the names 122.zip, 124.zip, 130.zip and notes.zip keep
                        // 124.zip and 130.zip; notes.zip parses to 0 and is skipped.
                        foreach (var item in _Response.ResponseData)
                        {
                            if (item.FileName == "App.zip")
                            {
                                DownSize += item.DownloadSize;
                            }
                            else if (item.FileName.IndexOf(".zip") != -1)
                            {
                                int i = 0;
                                int.TryParse(item.FileName.Replace(".zip", ""), out i);
                                if (i != 0 && i > CurrentVersion)
                                {
                                    count++;
                                    // The array grows by one slot per match, so the list keeps the
                                    // server's order.
                                    Array.Resize(ref DownLoadLink, DownLoadLink.Length + 1);
                                    DownLoadLink[count] = item.FileName;
                                    DownSize += item.DownloadSize;
                                }
                            }
                        }


                        // One more is added for App.zip, so two selected zips give a batch of 3.
                        _countUpdate = DownLoadLink.Length;
                        _countUpdate++;

                        this.Invoke(new Action(() =>
                        {
                            lblCount.Text = "0/" + _countUpdate.ToString();
                            // The progress bar range is set only when the total size is non-zero,
                            // and its Maximum is the byte total cast to int.
                            TotalDown = Math.Round((DownSize / 1024d / 1024d), 3);
                            if (DownSize != 0)
                            {
                                lblBytesReceived.Text = "Downloaded " + (0).ToString() + " MB of " + TotalDown.ToString() + " MB";
                                progressBar1.Minimum = 0;
                                progressBar1.Maximum = (int)(DownSize);
                            }
                        }));

                        // Iterations 1 to _countUpdate - 1 download the selected version zips from
                        // Update/Files, and the final iteration downloads App.zip from Update/App.
                        // With _countUpdate 3: 124.zip, then 130.zip, then App.zip.
                        // DownloadFileAsync returns at once, so all files download at the same
                        // time, and completion is tracked only through the two event handlers.
                        for (int i = 1; i <= _countUpdate; i++)
                        {
                            using (var client = new WebClient())
                            {
                                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
                                client.DownloadFileCompleted += new AsyncCompletedEventHandler(AsyncCompleted);
                                if (i == _countUpdate)
                                {
                                    string fileName1 = "App.zip";
                                    // WebClient adds QueryString entries to the request address.
                                    // The handlers read the same entry back to tell which file an
                                    // event belongs to.
                                    client.QueryString.Add("fileName", fileName1);
                                    string URL1 = PublicPublic.USA + "Update/App/" + fileName1;
                                    string _SetUrl1 = Path.GetTempPath() + "SpUpdator\\" + fileName1;
                                    client.DownloadFileAsync(new Uri(URL1), _SetUrl1);
                                }
                                else
                                {
                                    string fileName = DownLoadLink[i - 1];
                                    client.QueryString.Add("fileName", fileName);
                                    string URL = PublicPublic.USA + "Update/Files/" + fileName;
                                    string _SetUrl = Path.GetTempPath() + "SpUpdator\\" + fileName;
                                    client.DownloadFileAsync(new Uri(URL), _SetUrl);
                                }

                                NV--;
                            }
                        }

                        // Spins with no pause until a download fails, the success count reaches
                        // the batch size, or IsCompleted is set elsewhere.
                        while (!IsCompleted)
                        {
                            if (ErrorComplete)
                            {
                                break;
                            }
                            if (_count >= _countUpdate)
                            {
                                IsCompleted = true;
                                this.Invoke(new Action(() =>
                                {
                                    lblCount.Text = _count.ToString() + "/" + _countUpdate.ToString();
                                }));
                                break;
                            }
                        }

                        // After an error nothing is installed. Otherwise DownloadCompleted runs
                        // the install steps on this same background thread.
                        if (ErrorComplete)
                        {
                            MessageBox.Show("عملیات به دلیل خطا در شبکه متوقف گردید", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            DownloadCompleted();
                        }

                        #endregion
                    }
                    // Restores the cursor after both the up-to-date path and the download path.
                    this.Invoke(new Action(() => { this.Cursor = Cursors.Default; }));

                }) { IsBackground = true }.Start();
                #endregion
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function btn_Update_Click =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
                MessageBox.Show(ex.ToString(), "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }

        /// <summary>
        /// Repeats the install on files already unpacked in SpUpdator: no download, no extraction
        /// and no service stop. It runs on the UI thread. ChkUpdateApp disables this button again
        /// once a run finishes with no errors.
        /// </summary>
        private void btn_UpdateNoDownload_Click(object sender, EventArgs e)
        {
            StrMsg.Clear();

            CopyApp();

            RunScript();

            ChkUpdateApp();
        }

        /// <summary>
        /// Copies the installer files left in SpUpdator\Install (not .db or .sql) into a folder the
        /// user picks, replacing files of the same name. Per-file errors go into StrMsg and are
        /// shown together. A missing Install folder makes GetFiles throw, and the outer catch only
        /// logs it.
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
                            // The destination keeps the source file's name. An existing file is
                            // deleted first, so File.Copy without overwrite succeeds.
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
                            cls_WriteToFile.WriteToFileError(Environment.NewLine + "MSG=> " + ex.ToString(), PublicPublic.LogPath_Error);
                        }
                    }

                    // If any file failed, all collected errors are listed. Otherwise a single
                    // success message is shown.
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
                cls_WriteToFile.WriteToFileError("Error in Function btn_Save_Click =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }

        private void btn_OpenPrimarySoftware_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts the updated program from the updater's base directory, then ends this
                // application. If Process.Start throws, the error is logged and the updater stays
                // open.
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + PublicPublic.SoftwareName);
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function btn_OpenPrimarySoftware_Click =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }

        /// <summary>
        /// Empties SpUpdator and kills every process whose name starts with "Updater_V". The whole
        /// body shares one try block, so a failure in either step logs and ends the handler.
        /// </summary>
        private void Form_Updator_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (Directory.Exists(Path.GetTempPath() + "SpUpdator"))
                {
                    PublicPublic.deleteSubDirectory(Path.GetTempPath() + "SpUpdator");
                }

                foreach (var item in Process.GetProcesses())
                {
                    if (item.ProcessName.StartsWith("Updater_V"))
                    {
                        item.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                cls_WriteToFile.WriteToFileError("Error in Function Form_Updator_FormClosing =>" + Environment.NewLine + ex.ToString(), PublicPublic.LogPath_Error);
            }
        }
    }
}
