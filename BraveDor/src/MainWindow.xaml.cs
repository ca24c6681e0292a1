/*
 * Hosts the main window. On load it checks the install location and requests shutdown if the check
 * reports a problem. It then starts a thread that fetches the server's update description and
 * shows part of it as a notification, and refreshes the activation serial so the support-dependent
 * controls match the latest result. A slide-in side panel (borPanel) opens modal forms for each
 * feature, and presses outside it collapse it unless its open animation is still running. The
 * title border handles maximize, restore and dragging through the lbdown and movelock flags. The
 * update path compares dotted versions as integers, offers a backup, clears old updater files and
 * launches the current updater before shutting down.
 */
namespace BraveDor
{
    using System;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using ActiveSerial;
    using DorlaVia;
    using DorlaVia.Source;
    using BraveDor.Model;
    using BraveDor.Windows;
    using BraveDor.Windows.Device;
    using PrileTro;
    using BelroroUtils;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by a single left press on the title border. It is cleared by release, by maximizing
        /// or by the end of a drag, and while it is set, mouse moves start a DragMove.
        /// </summary>
        private bool lbdown = false;
        /// <summary>
        /// Set when a press lands on borPanel, so that Window_MouseDown, which sees the same press
        /// as it bubbles up, leaves the panel open. It is reset after every window press.
        /// </summary>
        private bool hitTest = false;

        /// <summary>
        /// Keeps Border_MouseMove from entering DragMove again while a drag is already running.
        /// </summary>
        private bool movelock = false;

        /// <summary>
        /// True while the panel's open animation runs. It blocks another open and the outside-press
        /// collapse until AnimateCompleted clears it.
        /// </summary>
        private bool panelLock = false;
        /// <summary>
        /// Records whether the support-dependent controls are currently disabled, so
        /// ActiveSerialUpdate changes them only when the support flag differs from this state.
        /// </summary>
        private bool NoSupport = false;

        /// <summary>
        /// Runs InformationCheck, so the server message lookup starts off the UI thread.
        /// </summary>
        private Thread SerialThread;
        /// <summary>
        /// Result of the last CheckForUpdate comparison, read by StartUpdate right after that call.
        /// </summary>
        private bool newversion = false;

        /// <summary>
        /// Builds only the XAML tree; the version text, accent brush and notification items are set
        /// up by the Settings_Tbl overload.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
        }

        public MainWindow(Settings_Tbl settings)
        {
            this.InitializeComponent();

            this.tbkVersion.Text = App.Version;

            // Controls that use the DASCB08 resource pick up the saved accent brush;
            // BtnColor_Click later replaces the same key.
            this.Resources["DASCB08"] = settings.AppColorBrush;

            // Three items are added in this order to notMessages before any notification is
            // displayed.
            this.notMessages.AddItem("پیام ها");
            this.notMessages.AddItem("اعلان ها");
            this.notMessages.AddItem("پیامک ها");
        }

        /// <summary>
        /// Runs three stages in order: the install-location check, then the login notification,
        /// support state and background thread, then the serial refresh.
        /// Application.Current.Shutdown only requests exit, so execution continues into the later
        /// stages after a failed check.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-empty result is treated as a message to show before shutting down. An
                // empty result leads to comparing the stored location with App.CurPath.
                string val = App.Active.GetSoftLocation("YOUR_SOFT_LOCATION_KEY");
                if (val == "")
                {
                    // Any difference between the recorded location and the running folder shuts
                    // down, for example an install copied to another folder.
                    if (cls_PublicClass.SoftLocation != App.CurPath)
                    {
                        new PersianMessageBox().Show("مسیر نصب نرم افزار نادرست است.\nلطفا با پشتیبانی نرم افزار نمونه تماس حاصل فرمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    new PersianMessageBox().Show(val, "اخطار", PMBButtons.OK, PMBIcons.Error);
                    Application.Current.Shutdown();
                }
            }
            catch (Exception exce)
            {
                // An exception during the location check gets the same wrong-location message and
                // also ends the application.
                ErrorHandler.ErrorHandleCustomMessage(exce, "مسیر نصب نرم افزار نادرست است.\nلطفا با پشتیبانی نرم افزار نمونه تماس حاصل فرمایید.");
                Application.Current.Shutdown();
            }

            try
            {
                PersianCalendar PersianDate = new PersianCalendar();

                // HH gives a 24-hour hour, followed by minutes and the current culture's AM/PM
                // designator.
                string time = string.Format("{0:HH:mm tt}", DateTime.Now);
                this.notMessages.DisplayNotification(0, 1, "ساعت ورود : " + time, 7000, false, false);

                // Uses the serial result App cached before this window opened. The flag set here
                // lets ActiveSerialUpdate re-enable the controls if a later result restores
                // support.
                if (!App.ActiveResult.headerSerialResult.IsSupport)
                {
                    this.NoSupport = true;
                    this.btnWhatsApp.IsEnabled = false;
                    this.tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
                }

                // The thread only starts the check; every UI change it causes goes through the
                // Dispatcher in CheckForServerMessage.
                this.SerialThread = new Thread(new ThreadStart(this.InformationCheck));

                this.SerialThread.Start();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex);
            }

            // Called outside both try blocks because it catches its own exceptions.
            this.ActiveSerialUpdate();
        }

        /// <summary>
        /// Entry point of SerialThread; it runs the server message check and passes errors to
        /// ErrorHandler with false as the second argument.
        /// </summary>
        private void InformationCheck()
        {
            try
            {
                this.CheckForServerMessage();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        /// <summary>
        /// Awaits the async version lookup, then reads cls_PublicClass.NewVersionDesc and shows the
        /// part after the '~' separator. Only an exact two-part split is used: "a~b" shows "b",
        /// while "a" or "a~b~c" leave msg empty. An empty msg is still passed to
        /// DisplayNotification.
        /// </summary>
        private async void CheckForServerMessage()
        {
            await cls_PublicClass.GetNewVersionAsync(App.SoftwareName);

            string msg = "";
            try
            {
                if (!string.IsNullOrEmpty(cls_PublicClass.NewVersionDesc))
                {
                    string[] arr = cls_PublicClass.NewVersionDesc.Split('~');
                    if (arr.Length == 2)
                    {
                        msg = arr[1];
                    }
                }
            }
            catch
            {
            }

            // Posts through the Dispatcher because this code may run on a thread other than the UI
            // thread.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                this.notMessages.DisplayNotification(0, 2, msg, 7000, false, false);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Returns null, after showing an error, when no new version string is available. Otherwise
        /// it returns the description part, possibly empty, and sets newversion. If anything
        /// throws, the error is reported, an empty string is returned and newversion keeps its
        /// previous value.
        /// </summary>
        private string CheckForUpdate()
        {
            string description = "";

            // The wait cursor is reset on every exit path, including the three early returns.
            this.Cursor = Cursors.Wait;

            try
            {
                string appVersion = App.Version;

                // A non-empty local version from GetLocalVersion takes precedence over App.Version
                // for the comparison.
                cls_PublicClass.GetLocalVersion();

                if (!string.IsNullOrEmpty(cls_PublicClass.CurrentVersion))
                {
                    appVersion = cls_PublicClass.CurrentVersion;
                }

                cls_PublicClass.SoftwareName = App.SoftwareName;

                // Builds the server folder from the updater address and the software name cut at
                // its last dot, for example "Foo.exe" gives UpdatorServerAddress + "Foo/". A name
                // without a dot makes LastIndexOf return -1, so Substring throws into the catch
                // below.
                cls_PublicClass.SoftwareAddress = cls_PublicClass.UpdatorServerAddress + cls_PublicClass.SoftwareName.Substring(0, cls_PublicClass.SoftwareName.LastIndexOf('.')) + "/";

                // NewVersion, Result and NewVersionDesc are read only after this call.
                cls_PublicClass.GetNewVersion();

                // Dots are stripped and the rest parsed as one integer, so "1.2.3" becomes 123 and
                // "1.3.0" becomes 130, and 123 < 130 marks an update. Non-numeric text throws
                // FormatException into the catch.
                int localVer = int.Parse(appVersion.Replace(".", ""));
                // Defaulting to the local number means an equal pair never counts as newer.
                int newVer = localVer;

                if (!string.IsNullOrEmpty(cls_PublicClass.NewVersion))
                {
                    newVer = int.Parse(cls_PublicClass.NewVersion.Replace(".", ""));
                }
                else
                {
                    // Result picks the message: 1 means check the internet connection, -1 means
                    // the server could not be reached, and any other value means no version was
                    // found.
                    if (cls_PublicClass.Result == 1)
                    {
                        new PersianMessageBox().Show("لطفا اتصال به اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        this.Cursor = null;
                        return null;
                    }
                    else if (cls_PublicClass.Result == -1)
                    {
                        new PersianMessageBox().Show("خطا در ارتباط با سرور برای دریافت آخرین نسخه نرم افزار.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        this.Cursor = null;
                        return null;
                    }
                    else
                    {
                        new PersianMessageBox().Show("متاسفانه نسخه ای برای نرم افزار یافت نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        this.Cursor = null;
                        return null;
                    }
                }

                try
                {
                    // The split here is the reverse of CheckForServerMessage: with two parts the
                    // first is the description, one part is used whole, and three or more leave
                    // the description empty.
                    if (!string.IsNullOrEmpty(cls_PublicClass.NewVersionDesc))
                    {
                        string[] arr = cls_PublicClass.NewVersionDesc.Split('~');
                        if (arr.Length == 2)
                        {
                            description = arr[0];
                            string title = arr[1];
                        }
                        else if (arr.Length == 1)
                        {
                            description = arr[0];
                        }
                    }
                }
                catch
                {
                }

                // Only a strictly larger server number counts as a new version.
                this.newversion = localVer < newVer;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex);
            }

            this.Cursor = null;

            return description;
        }

        /// <summary>
        /// Sends the current serial, site serial and SoftCode with IsUpdate set to the activation
        /// service. Any CodeResult other than 100 replaces App.ActiveResult; 100 keeps the cached
        /// result. It then compares the support flag with NoSupport on the UI thread, so the
        /// controls change only on a transition. Exceptions are swallowed.
        /// </summary>
        private async void ActiveSerialUpdate()
        {
            try
            {
                ViewModelActiveSerialUpdate VMSerial = new ViewModelActiveSerialUpdate
                {
                    Serial = App.ActiveResult.headerSerialResult.Serial,
                    SiteSerial = App.ActiveResult.bodySerialResult.SiteSerial,
                    SoftCode = App.SoftCode,
                    IsUpdate = true
                };

                ReturnTheResult result = await App.Active.ActiveSerialUpdateAsync(VMSerial);
                if (result.CodeResult != 100)
                {
                    App.ActiveResult = result;
                }

                // Called without await, so the data count check runs alongside the UI update that
                // follows.
                App.CheckDataCountAsync();

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (!this.NoSupport)
                    {
                        if (!App.ActiveResult.headerSerialResult.IsSupport)
                        {
                            this.NoSupport = true;
                            this.btnWhatsApp.IsEnabled = false;
                            this.tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
                        }
                    }
                    else
                    {
                        if (App.ActiveResult.headerSerialResult.IsSupport)
                        {
                            this.NoSupport = false;
                            this.tbkDesc.Text = "";
                            this.btnWhatsApp.IsEnabled = true;
                        }
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs only when the activation result allows updates. A null description means
        /// CheckForUpdate already showed an error. In the backup prompt, Yes backs up and
        /// continues, No continues without a backup, and Cancel stops.
        /// </summary>
        private void StartUpdate()
        {
            if (App.ActiveResult.headerSerialResult.IsUpdate)
            {
                string description = this.CheckForUpdate();

                if (description == null)
                {
                    return;
                }

                if (this.newversion)
                {
                    this.borPanel.Visibility = Visibility.Collapsed;

                    string msg = "نسخه بروزرسانی نرم افزار " + cls_PublicClass.NewVersion + " می باشد.\n\n"
                        + "- قابلیت ها و تغییرات جدید : \n"
                        + description + "\n\n"
                        + "لطفا قبل از بروزرسانی نرم افزار فایل پشتیبان تهیه کنید.\n"
                        + "آیا مایل به ایجاد فایل پشتیبان هستید؟\n";

                    PersianMessageBox PMsgBox = new PersianMessageBox();
                    PMBResult result = PMsgBox.Show(msg, "بروزرسانی نرم افزار", PMBButtons.YesNoCancel, PMBIcons.Information);
                    if (result == PMBResult.Yes)
                    {
                        // Both backup calls run before any updater file is touched.
                        App.CreateAutoBackup();
                        App.Backup();
                    }
                    else if (result == PMBResult.Cancel)
                    {
                        return;
                    }

                    try
                    {
                        // The Updator.exe file is removed before the current updater is started.
                        if (File.Exists(App.CurPath + "Updator.exe"))
                        {
                            File.Delete(App.CurPath + "Updator.exe");
                        }

                        // If UpdaterVersion were "Updater_V3.exe", then "Updater_V3.exe.config"
                        // would be kept by the check below and "Updater_V2.exe" deleted. Files not
                        // starting with "Updater_V" are never removed.
                        foreach (string file in Directory.GetFiles(App.CurPath))
                        {
                            string name = Path.GetFileName(file);
                            // The current updater's own files (its .exe.config holds its binding redirects) stay.
                            if (name.StartsWith(App.UpdaterVersion)) continue;
                            if (!string.IsNullOrEmpty(name) && name.StartsWith("Updater_V") && name != App.UpdaterVersion)
                            {
                                File.Delete(file);
                            }
                        }

                        // The updater is started before shutdown. If starting it fails, the error
                        // is logged and the application stays open.
                        Process.Start(App.CurPath + App.UpdaterVersion);

                        Application.Current.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorHandle(ex, false);
                    }
                }
                else
                {
                    new PersianMessageBox().Show("شما هم اکنون از آخرین نسخه نرم افزار بهرمند هستید.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    return;
                }
            }
            else
            {
                new PersianMessageBox().Show("نسخه نرم افزار شما قابلیت بروزرسانی ندارد", "پیام", PMBButtons.OK, PMBIcons.Warning);
            }
        }

        private void HlWebSite_Click(object sender, RoutedEventArgs e)
        {
        }

        #region [ Form Border Buttons ]

        /// <summary>
        /// Closing raises Window_Closing, which runs App.Backup.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles only between Normal and Maximized; a Minimized state is left unchanged.
        /// </summary>
        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
            else if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Clearing lbdown on maximize stops a pending press from dragging the maximized window.
        /// The button image switches between restore and maximize icons, and Minimized leaves it
        /// unchanged.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.lbdown = false;
                this.imgRestore.Source = new BitmapImage(new Uri(@"..\Images\RestoreBtn.png", UriKind.Relative));
            }
            else if (this.WindowState == WindowState.Normal)
            {
                this.imgRestore.Source = new BitmapImage(new Uri(@"..\Images\Maximize.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Shows the panel and animates its X translation from its left border thickness to its
        /// width over 300 ms. A new transform is attached on each open, so every animation starts
        /// fresh. panelLock blocks repeated opens until AnimateCompleted runs.
        /// </summary>
        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            if (!this.panelLock)
            {
                this.borPanel.Visibility = Visibility.Visible;

                double posX = this.borPanel.BorderThickness.Left;

                TranslateTransform tt = new TranslateTransform();
                this.borPanel.RenderTransform = tt;

                DoubleAnimation animation = new DoubleAnimation(posX, this.borPanel.Width, TimeSpan.FromMilliseconds(300));
                animation.Completed += this.AnimateCompleted;
                tt.BeginAnimation(TranslateTransform.XProperty, animation);

                this.panelLock = true;
            }
        }

        /// <summary>
        /// The entered username and current password must equal the stored row before any change is
        /// checked. App.Settings is updated only after Settings_Tbl.Update succeeds. If Update
        /// returns false, nothing is shown and the fields keep their text.
        /// </summary>
        private void BtnRegUserPass_Click(object sender, RoutedEventArgs e)
        {
            // Reads a fresh row from the store, not App.Settings, for the credential comparison.
            Settings_Tbl sTable = Settings_Tbl.Select();

            if (string.IsNullOrEmpty(this.tbxUsername.Text) || string.IsNullOrEmpty(this.pasCur.Password))
            {
                new PersianMessageBox().Show("لطفا نام کاربری و کلمه عبور را وارد نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            if (sTable.AppUsername == this.tbxUsername.Text && sTable.AppPassword == this.pasCur.Password)
            {
                if (string.IsNullOrEmpty(this.pasNew.Password))
                {
                    new PersianMessageBox().Show("لطفا رمز عبور جدید خود را وارد کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Notification);
                    return;
                }

                if (string.IsNullOrEmpty(this.tbxNewUser.Text))
                {
                    new PersianMessageBox().Show("لطفا نام کاربری جدید خود را وارد کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Notification);
                    return;
                }

                // The new password and new username must both match the same character-class
                // pattern; a mismatch shows a warning and nothing is saved.
                if (!Regex.IsMatch(this.pasNew.Password, @"^[a-zA-Z0-9. -_?]*$") || !Regex.IsMatch(this.tbxNewUser.Text, @"^[a-zA-Z0-9. -_?]*$"))
                {
                    new PersianMessageBox().Show("نام کاربری یا رمز عبور نباید حاوی حروفی غیر از حروف زبان انگلیسی باشد\nلطفا زبان ویندوز خود را برروی انگلیسی قرار دهید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }

                sTable.AppUsername = this.tbxNewUser.Text;
                sTable.AppPassword = this.pasNew.Password;

                if (Settings_Tbl.Update(sTable))
                {
                    App.Settings.AppUsername = sTable.AppUsername;
                    App.Settings.AppPassword = sTable.AppPassword;

                    this.tbxNewUser.Text = "";
                    this.pasCur.Password = "";
                    this.pasNew.Password = "";
                    this.tbxUsername.Text = "";
                    new PersianMessageBox().Show("رمز عبور و نام کاربری با موفقیت تغییر کرد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
            }
            else
            {
                new PersianMessageBox().Show("رمز عبور یا نام کاربری وارد شده نادرست است.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }

        /// <summary>
        /// Runs when the open animation finishes, allowing outside presses to collapse the panel
        /// again.
        /// </summary>
        private void AnimateCompleted(object sender, EventArgs e)
        {
            this.panelLock = false;
        }

        private void BorPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.hitTest = true;
        }

        /// <summary>
        /// A press outside the panel collapses it unless the open animation is still running.
        /// hitTest is cleared afterwards so the next press is judged on its own.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.hitTest)
            {
                if (!this.panelLock)
                {
                    this.borPanel.Visibility = Visibility.Collapsed;
                }
            }

            this.hitTest = false;
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A double-click always maximizes rather than toggling; a single left press arms dragging
        /// for Border_MouseMove.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    this.WindowState = WindowState.Maximized;
                    return;
                }
                else
                {
                    this.lbdown = true;
                }
            }
        }

        /// <summary>
        /// When dragging starts from a maximized window, the window is restored and its Top set to
        /// 0 so it stays at the screen top. DragMove blocks until the button is released, and an
        /// exception it throws is ignored.
        /// </summary>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.lbdown)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                    this.Top = 0;
                }

                if (!this.movelock)
                {
                    this.movelock = true;

                    try
                    {
                        this.DragMove();
                    }
                    catch
                    {
                        // ignored
                    }
                    // DragMove swallows the button release, so the drag ends here.
                    this.lbdown = false;
                    this.movelock = false;
                }
            }
        }

        /// <summary>
        /// A release anywhere in the window ends any armed or running drag.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.lbdown = false;
            this.movelock = false;
        }

        #endregion

        /// <summary>
        /// The link opens in the system's default handler; any failure to start it is ignored.
        /// </summary>
        private void BtnInsta_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.instagram.com/example_vendor"));
            }
            catch
            {
                // ignored
            }
        }

        private void BtnTelegram_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.telegram.com/example_company"));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Swaps the About view for the Settings view inside the panel.
        /// </summary>
        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            this.griAbout.Visibility = Visibility.Collapsed;
            this.griSettings.Visibility = Visibility.Visible;
        }

        private void BtnWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.vendor.example"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the color from the clicked button's background, which must be a SolidColorBrush,
        /// and forces full opacity: a background with alpha 128 gives alpha 255 with the same RGB.
        /// The brush is applied to the resource, App.Settings and ControlBrush, then persisted.
        /// </summary>
        private void BtnColor_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush brush = (sender as Button).Background as SolidColorBrush;

            SolidColorBrush color = new SolidColorBrush(Color.FromArgb(255, brush.Color.R, brush.Color.G, brush.Color.B));

            this.Resources["DASCB08"] = color;

            App.Settings.AppColorBrush = color;

            ControlBrush.SetBrush(color);

            Settings_Tbl.Update(App.Settings);
        }

        /// <summary>
        /// Collapsing the panel resets it to the About view, so it opens there next time.
        /// </summary>
        private void BorPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.borPanel.Visibility == Visibility.Collapsed)
            {
                this.griAbout.Visibility = Visibility.Visible;
                this.griSettings.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each feature button follows the same pattern: collapse the panel, then open the form
        /// modally with this window as owner.
        /// </summary>
        private void BtnRegPersonnel_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            PersonnelFrm frm = new PersonnelFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnRegPermission_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            PermissionFrm frm = new PermissionFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnIOInfo_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            IOInfoFrm frm = new IOInfoFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnDefCalendar_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            CalendarFrm frm = new CalendarFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnShiftType_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            ShiftTypeFrm frm = new ShiftTypeFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnWorkCalendar_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            WorkCalendarFrm frm = new WorkCalendarFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            // The form is opened with three empty strings.
            OpenFileFrm frm = new OpenFileFrm("", "", "");
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnRegDevice_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            var frm = new RegisterDeviceFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnConnectToDevice_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            var frm = new ZenlazaListFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnCalculateDaily_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            // The daily and monthly buttons share CalculateDailyFrm; the first argument is false
            // here and true in the monthly handler.
            CalculateDailyFrm frm = new CalculateDailyFrm(false, "", "");
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnCalculateMonthly_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            CalculateDailyFrm frm = new CalculateDailyFrm(true, "", "");
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnBackup_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            BackupFrm frm = new BackupFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            RestoreFrm frm = new RestoreFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void BtnInfo_Click(object sender, RoutedEventArgs e)
        {
            this.borPanel.Visibility = Visibility.Collapsed;
            SpecificationsFrm frm = new SpecificationsFrm();
            frm.Owner = this;
            frm.ShowDialog();
        }

        /// <summary>
        /// Update checks run only on demand from this button.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.StartUpdate();
        }

        /// <summary>
        /// Runs a backup every time the window closes, whatever path led to closing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.Backup();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.company.example/"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the typed username into the new-username box, so an unchanged username is
        /// prefilled.
        /// </summary>
        private void TbxUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.tbxNewUser.Text = this.tbxUsername.Text;
        }
    }
}
