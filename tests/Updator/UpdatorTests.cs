/*
 * Drives the updater form through UpdatorWindow against a LocalUpdateServer. Each test gets its
 * own fixture: the constructor points cls_PublicClass.ServerAddress at the server, writes a shell
 * script named Zenlaza.exe into the program folder and saves the shipped Version.txt. Dispose
 * restores the address and Version.txt and deletes what an update leaves behind. Tests open the
 * window, call its button handlers by name and then wait on Version.txt or on the messages it
 * showed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrileTro;
using Xunit;

namespace Tests.Updator
{
    /// <summary>
    /// The updater as it runs from a folder holding the product (here the test's own folder, with
    /// a Zenlaza.exe that only leaves a mark when started), against a local update server.
    /// </summary>
    [Collection("cls_PublicClass")]
    public class UpdatorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own server and
        /// its own copy of the served files.
        /// </summary>
        private readonly LocalUpdateServer server = new LocalUpdateServer();
        private readonly string bin = ProgramFolder();
        private readonly string spUpdator = Path.Combine(Path.GetTempPath(), "SpUpdator");
        /// <summary>
        /// Taken before the constructor body changes ServerAddress, so Dispose can put it back.
        /// </summary>
        private readonly string address = cls_PublicClass.ServerAddress;
        // The installed version as the build ships it beside the program (BraveDor/Version.txt).
        private readonly string shipped;

        public UpdatorTests()
        {
            cls_PublicClass.ServerAddress = server.Address;
            string product = Path.Combine(bin, "Zenlaza.exe");
            // A shell script stands in for the product. Starting it only creates Zenlaza.started
            // beside it, which Open_starts_the_product waits for, and chmod makes it runnable.
            File.WriteAllText(product, "#!/bin/sh\ntouch \"$(dirname \"$0\")/Zenlaza.started\"\n");
            Process.Start("chmod", "+x " + product).WaitForExit();
            // Saved so Dispose can write the shipped version back after a test's update has
            // overwritten it.
            shipped = Installed();
        }

        /// <summary>
        /// A program's base directory ends with a separator, which the updater counts on
        /// (BaseDirectory + SoftwareName); the runner's AppDomain gives it without one, so it
        /// is set as a program would have it.
        /// </summary>
        private static string ProgramFolder()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // BaseDirectory comes from the AppDomain's setup, reached here through a
                // non-public property and changed in place. Every later read of BaseDirectory in
                // the process, including the updater's, then ends with a separator.
                PropertyInfo setup = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic);
                ((AppDomainSetup)setup.GetValue(AppDomain.CurrentDomain)).ApplicationBase = folder + Path.DirectorySeparatorChar;
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public void Dispose()
        {
            server.Dispose();
            cls_PublicClass.ServerAddress = address;
            // Version.txt is kept, since the next line writes the saved version back into it.
            foreach (string file in new[] { "Zenlaza.exe", "Zenlaza.started", "ServerAddress.txt", "UpdateNote.txt" })
                File.Delete(Path.Combine(bin, file));
            File.WriteAllText(Path.Combine(bin, "Version.txt"), shipped);
            foreach (string dir in new[] { Path.Combine(bin, "Changes"), spUpdator })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }

        /// <summary>
        /// The version recorded beside the program: the last thing an update does, so waiting on it
        /// waits for the whole update. It is read while the updater may be writing it.
        /// </summary>
        private string Installed()
        {
            // FileShare.ReadWrite lets this open the file while the updater holds it open for
            // writing. File.ReadAllText shares only reading and would fail then.
            using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(bin, "Version.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private static UpdatorWindow Loaded()
        {
            UpdatorWindow window = new UpdatorWindow();
            // Loading has finished once lblNewVer has left its "|" placeholder or some message has
            // been shown, which covers both a reachable server and every error case.
            UpdatorWindow.WaitFor(() => window.Text("lblNewVer") != "|" || window.Messages.Count > 0);
            return window;
        }

        /// <summary>
        /// What the update leaves to copy again or to save: the extracted App folder and the
        /// installer files gathered in Install.
        /// </summary>
        private void Extracted()
        {
            Directory.CreateDirectory(Path.Combine(spUpdator, "App"));
            File.WriteAllText(Path.Combine(spUpdator, "App", "UpdateNote.txt"), "3.0.0.2");
            Directory.CreateDirectory(Path.Combine(spUpdator, "Install"));
            File.WriteAllText(Path.Combine(spUpdator, "Install", "Tool.txt"), "tool");
            File.WriteAllText(Path.Combine(spUpdator, "Install", "3002.sql"), "SELECT 1");
        }

        [Fact]
        public void Start_shows_the_product_with_its_shipped_version_and_the_new_one()
        {
            using (UpdatorWindow window = Loaded())
            {
                Assert.Empty(window.Messages);
                Assert.Equal("Zenlaza.exe", cls_PublicClass.SoftwareName);
                Assert.Equal("3.0.0.0", window.Text("lblCurentVer"));
                Assert.Equal("3.0.0.2", window.Text("lblNewVer"));
                Assert.True(window.Enabled("UpdatePanel"));
            }
        }

        [Fact]
        public void Update_downloads_app_and_newer_zips_copies_them_and_records_the_version()
        {
            cls_PublicClass.SetCurrentVersion("3.0.0.1");
            using (UpdatorWindow window = Loaded())
            {
                window.Call("btn_Update_Click");
                UpdatorWindow.WaitFor(() => Installed() == "3.0.0.2", 120);

                Assert.True(File.Exists(Path.Combine(bin, "UpdateNote.txt")));
                Assert.True(File.Exists(Path.Combine(bin, "Changes", "3002.txt")));
                Assert.False(File.Exists(Path.Combine(bin, "Changes", "3001.txt")));
                // Install is not copied into the program folder. It stays under SpUpdator, where
                // Save later takes its files from.
                Assert.False(Directory.Exists(Path.Combine(bin, "Install")));
                Assert.True(File.Exists(Path.Combine(spUpdator, "Install", "Tool.txt")));
                Assert.True(window.Enabled("btn_Save"));
                Assert.True(window.Said("دکمه ذخیره"));
            }
        }

        [Fact]
        public void A_second_update_counts_its_progress_from_zero()
        {
            cls_PublicClass.SetCurrentVersion("3.0.0.1");
            using (UpdatorWindow window = Loaded())
            {
                window.Call("btn_Update_Click");
                UpdatorWindow.WaitFor(() => Installed() == "3.0.0.2", 120);
                cls_PublicClass.SetCurrentVersion("3.0.0.1");
                window.Call("btn_Update_Click");
                UpdatorWindow.WaitFor(() => Installed() == "3.0.0.2", 120);

                string[] downloaded = window.Text("lblBytesReceived").Split(' ');
                // Words 1 and 4 of the label must agree after the second run. If the count carried
                // on from the first run, they would differ.
                Assert.Equal(downloaded[4], downloaded[1]);
            }
        }

        [Fact]
        public void An_archive_that_does_not_extract_is_reported_and_the_version_kept()
        {
            // Changes only this test's copy of the served files: 3002.zip becomes plain text that
            // will not extract.
            File.WriteAllText(Path.Combine(server.Root, "Zenlaza", "Update", "Files", "3002.zip"), "not a zip");
            cls_PublicClass.SetCurrentVersion("3.0.0.1");
            using (UpdatorWindow window = Loaded())
            {
                window.Call("btn_Update_Click");
                // Waiting on either outcome ends the wait at once if the update wrongly succeeds,
                // and the asserts below then tell which outcome it was.
                UpdatorWindow.WaitFor(() => window.Said("با خطا همراه گردید") || Installed() == "3.0.0.2", 120);

                Assert.True(window.Said("3002.zip"));
                Assert.Equal("3.0.0.1", Installed());
            }
        }

        [Fact]
        public void Update_on_the_newest_version_starts_again_the_services_it_stopped()
        {
            string log = Path.Combine(cls_PublicClass.LogPath_Error, DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Func<string> read = () => File.Exists(log) ? File.ReadAllText(log) : "";
            // Only log text written after this length is searched, so an older entry from today
            // cannot satisfy the wait.
            int before = read().Length;
            cls_PublicClass.SetCurrentVersion("3.0.0.2");
            using (UpdatorWindow window = Loaded())
            {
                // As where the Online service ran when the update stopped it; here starting it is only logged.
                typeof(global::Updator.Form_Updator).GetField("Running_Online", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window.Form, true);
                window.Call("btn_Update_Click");
                UpdatorWindow.WaitFor(() => window.Said("از آخرین نسخه"));
                UpdatorWindow.WaitFor(() => read().Substring(before).Contains("Start ServiceBelroro_Online"), 10);
            }
        }

        [Fact]
        public void Start_leaves_running_another_program_whose_name_holds_the_product_name()
        {
            // The name contains Zenlaza but belongs to another program, a copy of /bin/sleep.
            // Opening the updater must leave it running.
            string other = Path.Combine(Path.GetTempPath(), "ZenlazaTool_" + Guid.NewGuid().ToString("N"), "ZenlazaTool");
            Directory.CreateDirectory(Path.GetDirectoryName(other));
            File.Copy("/bin/sleep", other);
            Process.Start("chmod", "+x " + other).WaitForExit();
            // An argument of 120 keeps it sleeping well past the window's load. It is killed below
            // so it does not outlive the test.
            using (Process running = Process.Start(other, "120"))
            {
                using (UpdatorWindow window = Loaded())
                    Assert.False(running.HasExited);
                running.Kill();
            }
            Directory.Delete(Path.GetDirectoryName(other), true);
        }

        [Fact]
        public void Update_without_download_copies_the_extracted_update_again()
        {
            // Lays out a finished extraction under SpUpdator, so the no-download path has
            // something to copy.
            Extracted();
            using (UpdatorWindow window = Loaded())
            {
                window.Call("btn_UpdateNoDownload_Click");
                UpdatorWindow.WaitFor(() => Installed() == "3.0.0.2");

                Assert.Equal("3.0.0.2", File.ReadAllText(Path.Combine(bin, "UpdateNote.txt")));
            }
        }

        [Fact]
        public void Save_copies_the_installer_files_but_not_the_scripts_to_the_chosen_folder()
        {
            Extracted();
            string folder = Path.Combine(Path.GetTempPath(), "Save_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (UpdatorWindow window = Loaded())
            {
                window.SaveFolder = folder;
                window.Call("btn_Save_Click");

                Assert.True(window.Said("فایل ها با موفقیت ذخیره گردید"));
                Assert.Equal("tool", File.ReadAllText(Path.Combine(folder, "Tool.txt")));
                // Tool.txt is copied while 3002.sql is left behind.
                Assert.False(File.Exists(Path.Combine(folder, "3002.sql")));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Open_starts_the_product()
        {
            using (UpdatorWindow window = Loaded())
            {
                window.Call("btn_OpenPrimarySoftware_Click");
                UpdatorWindow.WaitFor(() => File.Exists(Path.Combine(bin, "Zenlaza.started")), 30);
            }
        }

        [Fact]
        public void Change_server_saves_the_address_and_loads_from_it()
        {
            // Nothing listens on a freshly chosen free port, so the first load fails. The text box
            // below then switches the window to the live server.
            cls_PublicClass.ServerAddress = "127.0.0.1:" + LocalUpdateServer.FreePort();
            using (UpdatorWindow window = Loaded())
            {
                // Invoke runs the change on the thread that made the form, as WinForms requires
                // for touching a control.
                window.Form.Invoke(new Action(() => window.Get<TextBox>("txt_IPSever").Text = server.Address));
                window.Call("btn_ChIpServer_Click");
                UpdatorWindow.WaitFor(() => window.Said("اتصال به سرور برقرار شد"));

                // The address is kept in ServerAddress.txt in the program folder, which Dispose
                // deletes.
                Assert.Equal(server.Address, File.ReadAllText(Path.Combine(bin, "ServerAddress.txt")));
                Assert.Equal("3.0.0.2", window.Text("lblNewVer"));
                Assert.True(window.Enabled("UpdatePanel"));
            }
        }

        [Fact]
        public void An_unreachable_server_is_reported_and_updating_is_shut()
        {
            // With nothing listening at this address, the window asks for an internet connection
            // and the update panel stays disabled.
            cls_PublicClass.ServerAddress = "127.0.0.1:" + LocalUpdateServer.FreePort();
            using (UpdatorWindow window = Loaded())
            {
                Assert.True(window.Said("اتصال به اینترنت را برقرار کنید"));
                Assert.False(window.Enabled("UpdatePanel"));
            }
        }

        [Fact]
        public void A_missing_product_is_reported_and_updating_is_shut()
        {
            // Removes the script the constructor wrote, so the product is not found.
            File.Delete(Path.Combine(bin, "Zenlaza.exe"));
            using (UpdatorWindow window = Loaded())
            {
                Assert.True(window.Said("نرم افزار نصب نمی باشد"));
                Assert.False(window.Enabled("UpdatePanel"));
            }
        }

        [Fact]
        public async Task A_failed_version_read_tells_no_connection_server_error_and_no_version_apart()
        {
            cls_PublicClass.SoftwareAddress = cls_PublicClass.UpdatorServerAddress + "Zenlaza/";
            cls_PublicClass.GetNewVersion();
            Assert.Equal("3.0.0.2", cls_PublicClass.NewVersion);
            // The description's text after its first '~' holds the version's label.
            Assert.Equal("بروزرسانی 3.0.0.2", cls_PublicClass.NewVersionDesc.Split('~')[1]);

            cls_PublicClass.SoftwareAddress = cls_PublicClass.UpdatorServerAddress + "Other/";
            cls_PublicClass.GetNewVersion();
            // The served folder has no "Other" product, so there is no version and Result is 0.
            Assert.Equal("", cls_PublicClass.NewVersion);
            Assert.Equal(0, cls_PublicClass.Result);

            // Every request now gets 500, which shows as "-1" and a Result of -1.
            server.Fail = true;
            Response<string> failed = await cls_PublicClass.GetNewVersionAsync("Zenlaza.exe");
            Assert.Equal("-1", failed.Message);
            Assert.Equal(-1, cls_PublicClass.Result);

            // Nothing listens here, so the request cannot connect, which shows as "1" and a Result
            // of 1. The three failures thus give 0, -1 and 1.
            cls_PublicClass.ServerAddress = "127.0.0.1:" + LocalUpdateServer.FreePort();
            failed = await cls_PublicClass.GetNewVersionAsync("Zenlaza.exe");
            Assert.Equal("1", failed.Message);
            Assert.Equal(1, cls_PublicClass.Result);
        }
    }
}
