/*
 * Runs the main window. On load it shows a login-time notification and reflects the support flag
 * from App.ActiveResult in the UI. It then starts a background thread that fetches a server
 * message and refreshes the activation result, posting any UI changes back through the dispatcher.
 * A slide-in side panel (borPanel) holds menu buttons; each one collapses the panel and opens a
 * modal child window, while _PanelLock and _HitTest decide when the panel may close. StartUpdate
 * calls CheckForUpdate to compare the local and remote versions, offers a backup, then starts the
 * updater executable and shuts the application down.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ActiveSerial;
using DorlaVia.Source;
using BraveDor.Model;
using BraveDor.Windows;
using BraveDor.Windows.Device;

namespace BraveDor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Holds the support status last applied to the UI. ActiveSerialUpdate compares it with the
        /// fresh activation result, so the description text and WhatsApp button change only when
        /// the status actually flips.
        /// </summary>
        private bool _NoSupport = false;
        /// <summary>
        /// Set when the slide animation starts and cleared by AnimateCompleted. While it is true,
        /// BtnMenu_Click ignores clicks and Window_MouseDown leaves the panel open.
        /// </summary>
        private bool _PanelLock = false;
        /// <summary>
        /// Written by CheckForUpdate on its success path and read by StartUpdate right after that
        /// call.
        /// </summary>
        private bool _NewVersion = false;
        /// <summary>
        /// Armed by a single left press on the title border, and cleared on left button up or when
        /// the window maximizes. Border_MouseMove drags only while it is set.
        /// </summary>
        private bool _LbDown;
        /// <summary>
        /// Set by a press on the panel. The press bubbles on to Window_MouseDown, which then skips
        /// collapsing the panel and resets this flag for the next click.
        /// </summary>
        private bool _HitTest;
        /// <summary>
        /// Makes sure DragMove is called at most once per press; Window_MouseLeftButtonUp clears
        /// it.
        /// </summary>
        private bool _MoveLock;
        private Thread _SerialThread;

        /// <summary>
        /// Only builds the XAML tree; the version text, saved colour and notification categories
        /// are applied by the other constructor.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        public MainWindow(Settings_Tbl settings)
        {
            InitializeComponent();

            tbkVersion.Text = App.Version;
            // Putting the saved brush under the DASCB08 resource key recolours every element that
            // looks up that key; BtnColor_Click replaces the same key later.
            Resources["DASCB08"] = settings.AppColorBrush;

            // Adds three category labels to the notification control, in this order.
            notMessages.AddItem("پیام ها");
            notMessages.AddItem("اعلان ها");
            notMessages.AddItem("پیامک ها");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // "HH" is the 24-hour hour and "tt" the AM/PM designator of the current culture, so
            // 2:05 in the afternoon gives "14:05 PM" under en-US.
            var strWeeklyHours = $"{DateTime.Now:HH:mm tt}";
            notMessages.DisplayNotification(0, 1, "ساعت ورود : " + strWeeklyHours, 7000, false, false);

            // Applies the same no-support state as the downgrade branch of ActiveSerialUpdate,
            // using the activation result that already exists at startup.
            if (!App.ActiveResult.headerSerialResult.IsSupport)
            {
                _NoSupport = true;
                btnWhatsApp.IsEnabled = false;

                tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
            }

            // Network work runs off the UI thread, so the window stays responsive. Both methods it
            // reaches post their UI changes through the dispatcher.
            _SerialThread = new Thread(InformationCheck);
            _SerialThread.Start();
        }

        /// <summary>
        /// Both calls are async void, so each one returns here at its first pending await and the
        /// two then run side by side. This catch sees only what they throw before that point.
        /// </summary>
        private void InformationCheck()
        {
            try
            {
                CheckForServerMessage();

                ActiveSerialUpdate();
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
            }
        }

        /// <summary>
        /// Reads NewVersionDesc as "~"-separated text and shows its second part as a notification.
        /// For example "fixes~Welcome" shows "Welcome", while a description with one or three parts
        /// leaves msg empty, and the empty notification is still shown.
        /// </summary>
        private async void CheckForServerMessage()
        {
            await PrileTro.PublicPublic.GetNewVersionAsync(App.SoftwareName);

            string msg = "";
            try
            {
                if (!string.IsNullOrEmpty(PrileTro.PublicPublic.NewVersionDesc))
                {
                    string[] str = PrileTro.PublicPublic.NewVersionDesc.Split('~');
                    if (str.Length == 2)
                        msg = str[1];
                }
            }
            catch { }
            // The continuation after the await does not run on the UI thread, because the starting
            // thread has no synchronization context, so the notification control must be reached
            // through the dispatcher.
            await Application.Current.Dispatcher.InvokeAsync(delegate
            {
                notMessages.DisplayNotification(0, 2, msg, 7000, false, false);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Returns null after it has already shown an error, so the caller should just stop.
        /// Otherwise it returns the change description, which may be empty, and sets _NewVersion.
        /// The network calls are synchronous, so the wait cursor stays up for the whole check.
        /// </summary>
        private string CheckForUpdate()
        {
            Cursor = Cursors.Wait;

            string msg = "";
            try
            {
                string cur_version = App.Version;
                // GetLocalVersion fills CurrentVersion when it can; otherwise App.Version remains
                // the local version.
                PrileTro.PublicPublic.GetLocalVersion();
                if (!string.IsNullOrEmpty(PrileTro.PublicPublic.CurrentVersion))
                    cur_version = PrileTro.PublicPublic.CurrentVersion;
                PrileTro.PublicPublic.SoftwareName = App.SoftwareName;
                // Builds the update URL from the server address plus the software name up to its
                // last dot plus "/", so "Brave.exe" gives "<server>Brave/". A name without a dot
                // makes Substring throw, which the outer catch handles.
                PrileTro.PublicPublic.USA = PrileTro.PublicPublic.UpdatorServerAddress + PrileTro.PublicPublic.SoftwareName.Substring(0, PrileTro.PublicPublic.SoftwareName.LastIndexOf('.')) + "/";

                PrileTro.PublicPublic.GetNewVersion();
                // Versions are compared as integers after the dots are removed: "2.1.5" becomes
                // 215 and "2.1.6" becomes 216, so 216 counts as newer.
                int curVer = int.Parse(cur_version.Replace(".", ""));

                int newVer = curVer;

                if (!string.IsNullOrEmpty(PrileTro.PublicPublic.NewVersion))
                {
                    newVer = int.Parse(PrileTro.PublicPublic.NewVersion.Replace(".", ""));
                }
                else
                {
                    // An empty remote version leads to one of three errors: Result 1 shows the
                    // connection message, -1 the server message, and any other value "no version
                    // found". Each path resets the cursor itself because it returns before the
                    // final reset.
                    if (PrileTro.PublicPublic.Result == 1)
                    {
                        string strMsg = "لطفا اتصال به اینترنت را بررسی نمایید.";
                        new PersianMessageBox().Show(strMsg, "خطا", PMBButtons.OK, PMBIcons.Error);
                        Cursor = null;
                        return null;
                    }
                    if (PrileTro.PublicPublic.Result == -1)
                    {
                        string strMsg = "خطا در ارتباط با سرور برای دریافت آخرین نسخه نرم افزار.";
                        new PersianMessageBox().Show(strMsg, "خطا", PMBButtons.OK, PMBIcons.Error);
                        Cursor = null;
                        return null;
                    }

                    string strMessage = "متاسفانه نسخه ای برای نرم افزار یافت نشد.";
                    new PersianMessageBox().Show(strMessage, "خطا", PMBButtons.OK, PMBIcons.Error);
                    Cursor = null;
                    return null;
                }

                try
                {
                    if (!string.IsNullOrEmpty(PrileTro.PublicPublic.NewVersionDesc))
                    {
                        // Here the first "~" part is the changelog, the opposite of
                        // CheckForServerMessage. A description without "~" is taken whole.
                        string[] newVersionDesc = PrileTro.PublicPublic.NewVersionDesc.Split('~');
                        if (newVersionDesc.Length == 2)
                        {
                            msg = newVersionDesc[0];
                        }
                        else if (newVersionDesc.Length == 1)
                        {
                            msg = newVersionDesc[0];
                        }
                    }
                }
                catch { }

                // If an exception is caught first, _NewVersion keeps its earlier value and the
                // method returns the msg gathered so far, not null.
                _NewVersion = curVer < newVer;
            }
            catch (Exception e)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(e, true);
            }
            Cursor = null;
            return msg;
        }

        /// <summary>
        /// Asks for a fresh activation result and then brings the support UI in line with it in
        /// either direction. Any exception is silently dropped.
        /// </summary>
        private async void ActiveSerialUpdate()
        {
            try
            {
                var result = await new Active().ActiveSerialUpdateAsync(App.ActiveResult.headerSerialResult.Serial, App.ActiveResult.bodySerialResult.SiteSerial, true, App.SoftCode);

                // Code 100 keeps the current App.ActiveResult; any other code replaces it.
                if (result.CodeResult != 100)
                {
                    App.ActiveResult = result;
                }
                // Started without awaiting, so it runs alongside the dispatcher update below.
                App.CheckDataCountAsync();

                await Application.Current.Dispatcher.InvokeAsync(delegate
                {
                    // Changes the UI only on a transition. Lost support disables WhatsApp and
                    // shows the notice; regained support clears both.
                    if (_NoSupport)
                    {
                        if (App.ActiveResult.headerSerialResult.IsSupport)
                        {
                            _NoSupport = false;
                            tbkDesc.Text = "";
                            btnWhatsApp.IsEnabled = true;
                        }
                    }
                    else
                    {
                        if (!App.ActiveResult.headerSerialResult.IsSupport)
                        {
                            _NoSupport = true;
                            btnWhatsApp.IsEnabled = false;

                            tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
                        }
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);


            }
            catch { }
        }

        private void StartUpdate()
        {
            // Versions whose activation forbids updating stop here, before any network call.
            if (!App.ActiveResult.headerSerialResult.IsUpdate)
            {
                string strMessage = "نسخه نرم افزار شما قابلیت بروزرسانی ندارد";
                new PersianMessageBox().Show(strMessage, "پیام", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            string msg = CheckForUpdate();
            // Null means CheckForUpdate has already shown an error.
            if (msg == null)
                return;
            if (_NewVersion)
            {
                borPanel.Visibility = Visibility.Collapsed;

                var strMessage = "نسخه بروزرسانی نرم افزار " + PrileTro.PublicPublic.NewVersion + " می باشد." +
                                 "\n\n- قابلیت ها و تغییرات جدید : \n" + msg +
                                 "\n\nلطفا قبل از بروزرسانی نرم افزار فایل پشتیبان تهیه کنید.\nآیا مایل به ایجاد فایل پشتیبان هستید؟\n";
                var myMessageBox = new PersianMessageBox();
                // Yes makes a backup and continues, No continues without a backup, and Cancel
                // stops the update.
                var dlg = myMessageBox.Show(strMessage, "بروزرسانی نرم افزار", PMBButtons.YesNoCancel, PMBIcons.Information);
                if (dlg == PMBResult.Yes)
                {
                    App.CreateAutoBackup();
                    App.Backup();
                }
                else if (dlg == PMBResult.Cancel)
                {
                    return;
                }

                try
                {
                    // Deletes Updator.exe and every "Updater_V…" file except the one named by
                    // App.UpdaterVersion, then starts that one. For example, if it is
                    // "Updater_V3.exe", then "Updater_V2.exe" is removed and V3 is kept and run.
                    if (System.IO.File.Exists(App.CurPath + "Updator.exe"))
                        System.IO.File.Delete(App.CurPath + "Updator.exe");
                    var fl = System.IO.Directory.GetFiles(App.CurPath);
                    foreach (var str in fl)
                    {
                        var nm = System.IO.Path.GetFileName(str);
                        if (!string.IsNullOrEmpty(nm) && nm.StartsWith("Updater_V"))
                        {
                            if (nm != App.UpdaterVersion)
                                System.IO.File.Delete(str);
                        }
                    }
                    Process.Start(App.CurPath + App.UpdaterVersion);
                    // The application exits right after the updater starts; a failure while
                    // deleting or starting goes to the catch and leaves the app running.
                    Application.Current.Shutdown();
                }
                catch (Exception e)
                {
                    BelroroUtils.ErrorHandler.ErrorHandle(e, false);
                }
            }
            else
            {
                string strMessage = "شما هم اکنون از آخرین نسخه نرم افزار بهرمند هستید.";
                new PersianMessageBox().Show(strMessage, "پیام", PMBButtons.OK, PMBIcons.Notification);
            }
        }

        private void HlWebSite_Click(object sender, RoutedEventArgs e)
        {
        }
        #region [ Form Border Buttons ]

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only between Normal and Maximized; a minimized window is left as it is.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Clearing _LbDown here stops the press that double-click-maximized the window from
            // starting a drag. The restore or maximize icon is then swapped to match the state.
            if (WindowState == WindowState.Maximized)
            {
                _LbDown = false;
                imgRestore.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\RestoreBtn.png", UriKind.Relative));
            }
            else if (WindowState == WindowState.Normal)
            {
                imgRestore.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Maximize.png", UriKind.Relative));
            }
        }

        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            if (_PanelLock) return;
            borPanel.Visibility = Visibility.Visible;

            // Slides the panel by animating a fresh TranslateTransform's X from the panel's left
            // border thickness to its width over 300 ms. For example, with thickness 0 and width
            // 250, X runs from 0 to 250.
            var d = borPanel.BorderThickness.Left;
            var trans = new TranslateTransform();
            borPanel.RenderTransform = trans;
            DoubleAnimation a = new DoubleAnimation(d, borPanel.Width, TimeSpan.FromMilliseconds(300));
            a.Completed += AnimateCompleted;
            trans.BeginAnimation(TranslateTransform.XProperty, a);

            _PanelLock = true;
        }

        private void BtnRegUserPass_Click(object sender, RoutedEventArgs e)
        {
            var appSet = Settings_Tbl.Select();
            // The typed username and current password must both match the stored settings before
            // anything else is checked.
            if (appSet.AppUsername == tbxUsername.Text && appSet.AppPassword == pasCur.Password)
            {
                if (string.IsNullOrEmpty(pasNew.Password))
                {
                    string strMessage = "لطفا رمز عبور جدید خود را وارد کنید.";
                    new PersianMessageBox().Show(strMessage, "یادآوری", PMBButtons.OK, PMBIcons.Notification);
                    return;
                }

                if (string.IsNullOrEmpty(tbxNewUser.Text))
                {
                    string strMessage = "لطفا نام کاربری جدید خود را وارد کنید.";
                    new PersianMessageBox().Show(strMessage, "یادآوری", PMBButtons.OK, PMBIcons.Notification);
                    return;
                }

                // Both values must consist only of characters the pattern allows. Empty values
                // would match "*", but they were already rejected above.
                if (!System.Text.RegularExpressions.Regex.IsMatch(pasNew.Password, "^[a-zA-Z0-9. -_?]*$") || !System.Text.RegularExpressions.Regex.IsMatch(tbxNewUser.Text, "^[a-zA-Z0-9. -_?]*$"))
                {
                    string strMessage = "نام کاربری یا رمز عبور نباید حاوی حروفی غیر از حروف زبان انگلیسی باشد\nلطفا زبان ویندوز خود را برروی انگلیسی قرار دهید.";

                    new PersianMessageBox().Show(strMessage, "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }

                appSet.AppUsername = tbxNewUser.Text;
                appSet.AppPassword = pasNew.Password;

                // The fields are cleared and success is reported only when Update returns true; a
                // false result shows nothing.
                if (Settings_Tbl.Update(appSet))
                {
                    tbxNewUser.Text = "";
                    pasCur.Password = "";
                    pasNew.Password = "";
                    tbxUsername.Text = "";
                    string strMessage = "رمز عبور و نام کاربری با موفقیت تغییر کرد.";
                    new PersianMessageBox().Show(strMessage, "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
            }
            else
            {
                string strMessage = "رمز عبور یا نام کاربری وارد شده نادرست است.";
                new PersianMessageBox().Show(strMessage, "خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }

        private void AnimateCompleted(object sender, EventArgs e)
        {
            _PanelLock = false;
        }

        private void BorPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _HitTest = true;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Collapses the panel on a window click unless the click started on the panel or the
            // slide animation is still running.
            if (!_HitTest && !_PanelLock)
                borPanel.Visibility = Visibility.Collapsed;
            _HitTest = false;
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores buttons other than left. A double-click only maximizes and never restores,
            // while a single press arms dragging.
            if (e.ChangedButton != MouseButton.Left) return;
            if (e.ClickCount == 2)
                WindowState = WindowState.Maximized;
            else
                _LbDown = true;
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_LbDown) return;
            // Dragging a maximized window first restores it and pins it to the top of the screen,
            // then continues as a normal drag.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                Top = 0;
            }

            if (!_MoveLock)
            {
                _MoveLock = true;
                try
                {
                    // DragMove throws if the left button is no longer down; that exception is
                    // swallowed and _MoveLock stays set until button up.
                    DragMove();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _LbDown = false;
            _MoveLock = false;
        }

        #endregion

        private void BtnInsta_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.instagram.com/company_page"));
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
                Process.Start(new ProcessStartInfo("http://www.telegram.com/company_channel"));
            }
            catch
            {
                // ignored
            }
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            griAbout.Visibility = Visibility.Collapsed;
            griSettings.Visibility = Visibility.Visible;
        }

        private void BtnWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.vendor.example"));
            }
            catch { }
        }

        private void BtnColor_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the clicked button's own background colour with alpha forced to 0xff. The
            // sender's Background must be a SolidColorBrush, or b is null.
            var b = (((System.Windows.Controls.Button)sender).Background as SolidColorBrush);
            var s = new SolidColorBrush(Color.FromArgb(0xff, b.Color.R, b.Color.G, b.Color.B));
            Resources["DASCB08"] = s;
            // The colour is applied to the window resource, App.Settings and ControlBrush, then
            // saved, so it still applies on the next start.
            App.Settings.AppColorBrush = s;

            ControlBrush.SetBrush(s);
            Settings_Tbl.Update(App.Settings);
        }

        private void BorPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the panel hides, it resets to the About view, so the settings view opened
            // by BtnSettings_Click never carries over to the next opening.
            if (borPanel.Visibility == Visibility.Collapsed)
            {
                griAbout.Visibility = Visibility.Visible;
                griSettings.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnRegPersonnel_Click(object sender, RoutedEventArgs e)
        {
            // Each menu handler collapses the panel first, then opens its form as a modal dialog
            // owned by this window.
            borPanel.Visibility = Visibility.Collapsed;
            new PersonnelFrm { Owner = this }.ShowDialog();
        }

        private void BtnRegPermission_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new PermissionFrm { Owner = this }.ShowDialog();
        }

        private void BtnIOInfo_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new IOInfoFrm { Owner = this }.ShowDialog();
        }

        private void BtnDefCalendar_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new CalendarFrm { Owner = this }.ShowDialog();
        }

        private void BtnShiftType_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new ShiftTypeFrm { Owner = this }.ShowDialog();
        }

        private void BtnWorkCalendar_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new WorkCalendarFrm { Owner = this }.ShowDialog();
        }

        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new OpenFileFrm("", "", "") { Owner = this }.ShowDialog();
        }

        private void BtnRegDevice_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new RegisterDeviceFrm() { Owner = this }.ShowDialog();
        }

        private void BtnConnectToDevice_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new ZenlazaListFrm() { Owner = this }.ShowDialog();
        }

        private void BtnCalculateDaily_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new CalculateDailyFrm(false, "", "") { Owner = this }.ShowDialog();
        }

        private void BtnCalculateMonthly_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            // The same form as the daily calculation, with the first argument true for monthly
            // mode.
            new CalculateDailyFrm(true, "", "") { Owner = this }.ShowDialog();
        }

        private void BtnBackup_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new BackupFrm { Owner = this }.ShowDialog();
        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new RestoreFrm { Owner = this }.ShowDialog();
        }

        private void BtnInfo_Click(object sender, RoutedEventArgs e)
        {
            borPanel.Visibility = Visibility.Collapsed;
            new SpecificationsFrm { Owner = this }.ShowDialog();
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            StartUpdate();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A backup runs on every close of this window.
            App.Backup();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.maker.example/"));
            }
            catch { }
        }

        private void TbxUsername_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Copies the typed current username into the new-username box, so the username stays
            // the same unless the user edits it.
            tbxNewUser.Text = tbxUsername.Text;
        }
    }
}
