/*
 * Starts and configures the WPF application, and holds static state and helpers that the rest of
 * the program reads through App. OnStartup runs a fixed chain of checks: install path characters,
 * presence of the database file, the connection string, the Persian culture and the settings row.
 * Any failure shows an error and shuts down before base.OnStartup runs. It also registers TextBox
 * class handlers so that clicking or focusing a box selects all its text. The static helpers
 * compare limits held in ActiveResult against entered dates and table row counts, and name backup
 * files.
 */
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace BraveDor
{
    public partial class App : Application
    {
        public static zkemkeeper.CZKEM axCZKEM1 = null;
        /// <summary>
        /// Shared application settings; OnStartup replaces this with the stored row, and falls back
        /// to a default object with ID 1 and the base orange colour.
        /// </summary>
        public static Model.Settings_Tbl Settings;
        public static ActiveSerial.ReturnTheResult ActiveResult;
        public static ActiveSerial.Active Active = new ActiveSerial.Active();
        public static int SoftCode = 4;
        public static string Version = "3.0.0.0";
        public static string SoftwareName = "Zenlaza.exe";
        public static string DatabaseName = "ZKDevice.dll";
        public static string UpdaterVersion = "Updater_V6.exe";
        /// <summary>
        /// Directory of the entry assembly, with a trailing backslash so file names can be appended
        /// directly.
        /// </summary>
        public static string CurPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + @"\";
        protected override void OnStartup(StartupEventArgs e)
        {

            // A default is assigned first so Settings is never null, even on the early exit paths
            // below.
            Settings = new Model.Settings_Tbl()
            {
                ID = 1,
                AppColor = "#FFFF7C10"
            };
            // The character class allows letters, digits, '.', '?' and the whole range from space
            // to underscore. A path holding any other character, such as non-Latin letters, fails
            // the match, and the app shuts down.
            if (!Regex.IsMatch(BelroroUtils.AccessDB.CurrentPath, @"^[a-zA-Z0-9. -_?]*$"))
            {
                new Windows.PersianMessageBox().Show("مسیر نصب نرم افزار نباید حاوی حروفی غیر از حروف زبان انگلیسی باشد" + "\n" + "لطفا نرم افزار را در مسیری با پوشه هایی با نام انگلیسی نصب نمایید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                Current.Shutdown();
                return;
            }
            try
            {
                if (!File.Exists(BelroroUtils.AccessDB.CurrentPath + @"\" + DatabaseName))
                {
                    new Windows.PersianMessageBox().Show("در هنگام بارگذاری فایل های نرم افزار مشکلی رخ داده است." + "\n" + " لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                    Current.Shutdown();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and returns without calling Shutdown, so every later startup
                // step is skipped.
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "Loading files error");
                return;
            }
            try
            {
                // Must succeed before Settings_Tbl.Select below, which reads from this database.
                BelroroUtils.AccessDB.SetConnectionString("YOUR_DATABASE_PASSWORD", DatabaseName, true);
            }
            catch (Exception)
            {
                new Windows.PersianMessageBox().Show("در هنگام بارگذاری فایل های نرم افزار مشکلی رخ داده است." + "\n" + " لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                Current.Shutdown();
                return;
            }
            // These three handlers work together. The mouse-down handler gives focus to an
            // unfocused box, GotKeyboardFocus then selects all its text, and a double click
            // selects all again.
            EventManager.RegisterClassHandler(typeof(TextBox),
                TextBox.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            EventManager.RegisterClassHandler(typeof(TextBox),
              TextBox.GotKeyboardFocusEvent,
              new RoutedEventHandler(SelectAllText));
            EventManager.RegisterClassHandler(typeof(TextBox),
               TextBox.MouseDoubleClickEvent,
               new RoutedEventHandler(SelectAllText));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fa-IR");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fa-IR");
            // If fa-IR does not already report PersianCalendar, a fresh culture is passed through
            // PersianCultureHelper before it is applied to the thread.
            if (CultureInfo.CurrentCulture.Calendar.ToString() != "System.Globalization.PersianCalendar")
            {
                CultureInfo culture = new CultureInfo("fa-IR");

                BelroroUtils.PersianCultureHelper.SetPersianOptions(culture);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            try
            {
                Settings = Model.Settings_Tbl.Select();
            }
            catch
            {
                // The default colour is restored here so the restore window and message box can
                // still be styled before shutdown.
                Settings = new Model.Settings_Tbl()
                {
                    ID = 1,
                    AppColor = "#FFFF7C10"
                };
                Windows.RestoreFrm R = new Windows.RestoreFrm();
                new Windows.PersianMessageBox().Show("در هنگام دریافت اطلاعات مشکلی رخ داده است" + "\n" + "لطفا اطلاعات خود را بازیابی و نرم افزار را مجدد اجرا نمایید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                R.ShowDialog();
                Current.Shutdown();
                return;
            }
            if (Settings == null)
            {
                Settings = new Model.Settings_Tbl()
                {
                    ID = 1,
                    AppColor = "#FFFF7C10"
                };
                Windows.RestoreFrm R = new Windows.RestoreFrm();
                new Windows.PersianMessageBox().Show("در هنگام دریافت اطلاعات مشکلی رخ داده است" + "\n" + "لطفا اطلاعات خود را بازیابی و نرم افزار را مجدد اجرا نمایید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                R.ShowDialog();
                Current.Shutdown();
                return;
            }
            // An empty stored colour is replaced with the default and written back, so later runs
            // read a valid value.
            if (string.IsNullOrEmpty(Settings.AppColor))
            {
                Settings.AppColor = "#FFFF7C10";
                Model.Settings_Tbl.Update(Settings);
            }
            // The brush goes into the resource dictionary under BaseColor and is also handed to
            // ControlBrush, so both use the same colour.
            Resources["BaseColor"] = Settings.AppColorBrush;
            DorlaVia.Source.ControlBrush.SetBrush(Resources["BaseColor"] as SolidColorBrush);
            // Reached only when every check above passed; the early returns skip it, so the
            // Startup event is not raised for them.
            base.OnStartup(e);
        }

        /// <summary>
        /// Focus and Select all text in textboxes
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Walks up the visual tree from the clicked element until it finds the enclosing
                // TextBox, if there is one.
                DependencyObject parent = e.OriginalSource as UIElement;
                while (parent != null && !(parent is TextBox))
                    parent = VisualTreeHelper.GetParent(parent);

                if (parent != null)
                {
                    TextBox textBox = (TextBox)parent;
                    if (!textBox.IsKeyboardFocusWithin)
                    {
                        textBox.Focus();
                        // Marking the event handled stops the default click handling from placing
                        // the caret, which would clear the selection made by SelectAllText on
                        // focus. A box that already has focus gets normal click behaviour.
                        e.Handled = true;
                    }
                }
            }
            catch
            {
            }
        }
        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            try
            {
                if (e.OriginalSource is TextBox textBox)
                    textBox.SelectAll();
            }
            catch { }
        }
        /// <summary>
        /// Returns true and clears the picker when its Shamsi date, using '/' separators, falls
        /// after the activation expiry date. The expiry is parsed with en-US rules. A date equal to
        /// the expiry passes, because the test is strictly greater.
        /// </summary>
        public static bool ExpairCheck(DorlaVia.PersianDatePicker datePicker)
        {
            var ActiveDate = Convert.ToDateTime(ActiveResult.headerSerialResult.ExpireDate, new System.Globalization.CultureInfo("en-US", false).DateTimeFormat);
            if (BelroroUtils.PersianDate.ShamsiToMilady(datePicker.DateString, '/') > ActiveDate)
            {
                if (new Windows.PersianMessageBox().Show(
                   "لطفا ابتدا تاریخ : " + datePicker.DateString + " وارد شده را بررسی نمایید " + "\n" +
                   "این تاریخ خارج از زمان انقضاء نرم افزار است" + "\n" +
                   "در صورت صحیح بودن تاریخ با پشتیبانی تماس بگیرید" + "\n" +
                   " آیا مایل به مراجعه به سایت ویسمن هستید؟", "اخطار", BraveDor.Windows.PMBButtons.YesNo, BraveDor.Windows.PMBIcons.Warning) == BraveDor.Windows.PMBResult.Yes)
                {
                    // Opens the support page in the default handler only when the user answers
                    // Yes.
                    var SiteInfo = new ProcessStartInfo("https://vendor-support.example/support/");
                    Process.Start(SiteInfo);
                }
                datePicker.DateString = "";
                return true;
            }
            return false;

        }
        public static void Backup()
        {
            if (new Windows.PersianMessageBox().Show("آیا مایل به تهیه فایل پشتیبان هستید؟", "پیام", BraveDor.Windows.PMBButtons.YesNo, BraveDor.Windows.PMBIcons.Question) == BraveDor.Windows.PMBResult.Yes)
            {
                Windows.BackupFrm BackupFrm = new Windows.BackupFrm();
                BackupFrm.ShowDialog();
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                string ProcessName = Process.GetCurrentProcess().ProcessName;
                // Kills every running process whose name contains the current process name,
                // including this one. Errors, such as access denied, are swallowed.
                foreach (Process proces in Process.GetProcesses())
                {
                    if (proces.ProcessName.Contains(ProcessName))
                    {
                        proces.Kill();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Queues the check at Background priority on the dispatcher and returns at once, so the
        /// checks run after pending UI work.
        /// </summary>
        public static void CheckDataCountAsync()
        {
            App.Current.Dispatcher.InvokeAsync(() =>
            {
                if (ActiveResult != null)
                {
                    // Each limit must be at least the row count. For example, PersonalCount 50
                    // allows 50 personnel, while 51 ends the process with exit code 0. The checks
                    // run in the order personnel, work calendars, devices.
                    if (ActiveResult.headerSerialResult.PersonalCount < Model.Personnel_Tbl.GetCount())
                    {
                        new Windows.PersianMessageBox().Show("تعداد پرسنل شما بیش از حد مجاز تعریف شده است لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                        Environment.Exit(0);
                    }
                    if (ActiveResult.headerSerialResult.WorkingGroupCount < Model.WorkCalendar_Tbl.GetCount())
                    {
                        new Windows.PersianMessageBox().Show("تعداد تقویم های کاری شما بیش از حد مجاز تعریف شده است لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                        Environment.Exit(0);
                    }
                    if (ActiveResult.headerSerialResult.DeviceCount < Model.Device_Tbl.GetCount())
                    {
                        new Windows.PersianMessageBox().Show("تعداد دستگاه های شما بیش از حد مجاز تعریف شده است لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                        Environment.Exit(0);
                        return;
                    }
                }
                else
                {
                    // A missing activation result is treated the same as an exceeded limit and
                    // ends the process.
                    new Windows.PersianMessageBox().Show("خطای فعال سازی" + "\n" + "لطفا با پشتیبانی تماس بگیرید.", "خطا", BraveDor.Windows.PMBButtons.OK, BraveDor.Windows.PMBIcons.Error);
                    Environment.Exit(0);
                }
            }, DispatcherPriority.Background);
            
            return;
        }
        public static void CreateAutoBackup()
        {
            try
            {
                // Writes into the Backups folder under the database path; failures are logged
                // through ErrorHandle rather than thrown.
                BelroroUtils.AccessDB.CreateDatabaseBackup(BelroroUtils.AccessDB.CurrentPath + @"\Backups\" + GetBackupFileName());
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
            }
        }
        public static string GetBackupFileName()
        {
            // Requires ActiveResult to be set. CustomerID 42 becomes "00042", and "hh" is a
            // 12-hour clock with no AM/PM marker, so 14:05:09 becomes "02.05.09".
            return "BSE" + ActiveResult.customerResult.CustomerID.ToString("00000") + " " + BelroroUtils.PersianDate.MiladyToShamsiDot(DateTime.Now) + " " + DateTime.Now.ToString("hh.mm.ss") + ".bac";
        }
    }
}
