/*
 * Walks the user through activation in two steps on one window. First a serial and an 11-digit
 * mobile number are sent to request an SMS code, and typing the 4-digit code checks it against
 * App.Active.ActiveCode. Then the company details panel is shown and validated before
 * ActiveSerialAsync is called. The Step field drives NextStep, which both the Next button and a
 * correct code call; a one-second DispatcherTimer counts down 300 seconds before another code can
 * be requested. Closing the window without a confirmed activation shuts the whole application
 * down.
 */
using ActiveSerial;
using ActiveSerial.Classes;
using ActiveSerial.Client;
using PrileTro;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BraveDor.Sources;
using ErrorHandler = BelroroUtils.ErrorHandler;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for RegistrationFrm.xaml
    /// </summary>
    public partial class RegistrationFrm : BelroroWindow
    {
        /// <summary>
        /// Matches any run of non-digit characters; the PreviewTextInput handlers mark input as
        /// handled when it matches, so typed letters never reach the digit-only boxes.
        /// </summary>
        private static readonly Regex regex = new Regex("[^0-9]+");

        /// <summary>
        /// Counts successful SMS requests only, since failed calls do not increase it; once it
        /// reaches 3, the next click shuts the application down.
        /// </summary>
        private int GetCodeCount = 0;
        /// <summary>
        /// Set only by Active after a 200 result; Window_Closing reads it to decide whether closing
        /// ends the application, so it must be true before Close is called.
        /// </summary>
        public bool ActivateCodeChecked = false;

        private DispatcherTimer timerActivate = new DispatcherTimer();
        /// <summary>
        /// Seconds left in the countdown; reset to 300 whenever the countdown ends or the code is
        /// accepted.
        /// </summary>
        private int second = 300;
        /// <summary>
        /// Holds the earlier activation result for LoadInformation to prefill from, and is replaced
        /// by the result of ActiveSerialAsync in Active.
        /// </summary>
        private ReturnTheResult RR = new ReturnTheResult();

        /// <summary>
        /// Current stage of the two-step flow; NextStep branches on it and only ever moves it
        /// forward.
        /// </summary>
        private Step step = Step.SerialNumberVerificationCode;

        /// <summary>
        /// The passed result replaces the field's default instance before LoadInformation reads it
        /// on Loaded. The timer is wired here but not started; only a successful code request
        /// starts it.
        /// </summary>
        public RegistrationFrm(ReturnTheResult returnTheResult)
        {
            RR = returnTheResult;
            InitializeComponent();

            timerActivate.Interval = new TimeSpan(0, 0, 1);
            timerActivate.Tick += new EventHandler(timerActivate_Tick);
            btnCopyCode.Visibility = Visibility.Visible;
            btnNextStep.IsEnabled = false;
            btnGetCode.IsEnabled = true;
            ntxVCode.IsEnabled = true;
            ntxVCode.Text = "";
            tbkTimer.Text = "00:00";
            second = 300;
        }

        private void MehrWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadInformation();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Any close before activation succeeds, including Escape and Cancel, ends the whole
        /// application rather than just this window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ActivateCodeChecked == false)
            {
                App.Current.Shutdown();
            }

        }

        /// <summary>
        /// Prefills the registration mobile and serial from the earlier result only when it carries
        /// a non-blank serial; a null result or null header leaves both boxes empty.
        /// </summary>
        private void LoadInformation()
        {
            if (RR == null)
            {
                return;
            }

            if (RR.headerSerialResult == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(RR.headerSerialResult.Serial) == false)
            {
                tbxRegMobile.Text = RR.customerResult.Mobile;
                tbxSerial.Text = RR.headerSerialResult.Serial;
            }
        }

        /// <summary>
        /// Called once four digits are entered. A match stops the countdown, locks the serial,
        /// mobile and code boxes, fills the company fields from App.Active and advances through
        /// NextStep; a mismatch keeps the code box editable and returns false.
        /// </summary>
        private bool CheckActivateCode()
        {
            string g = App.Active.ActiveCode.ToString();
            if (ntxVCode.Text == App.Active.ActiveCode.ToString())
            {
                second = 300;
                timerActivate.Stop();
                ntxVCode.IsEnabled = false;
                btnNextStep.IsEnabled = false;
                btnGetCode.IsEnabled = false;

                btnNextStep.IsEnabled = true;
                tbxSerial.IsEnabled = false;
                tbxRegMobile.IsEnabled = false;
                tbxName.Text = App.Active.CustomerName;
                tbxPhone.Text = App.Active.CustomerTell;
                tbxMobile.Text = App.Active.CustomerMobile;
                tbxAddress.Text = App.Active.CustomerAddress;

                PersianMessageBox ms = new PersianMessageBox();
                ms.Show("کد فعال سازی صحیح است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                // NextStep runs here with step still at SerialNumberVerificationCode, so it
                // switches panels and overwrites tbxMobile with the registration mobile, replacing
                // the value filled in just above.
                NextStep();
            }
            else
            {
                ntxVCode.IsEnabled = true;
                PersianMessageBox ms = new PersianMessageBox();
                ms.Show("کد فعال سازی نادرست است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the time left, then decrements. From 300 the first tick shows 5:0, then 4:59 and
        /// so on; parts are not zero-padded, so 65 seconds shows as 1:5. After the tick showing
        /// 0:0, second becomes -1, so the timer stops, the request button is enabled again and the
        /// count returns to 300.
        /// </summary>
        private void timerActivate_Tick(object sender, EventArgs e)
        {
            TimeSpan t = TimeSpan.FromSeconds(second);
            tbkTimer.Text = "زمان باقی مانده : " + t.Minutes.ToString() + ":" + t.Seconds.ToString();
            second -= 1;
            if (second < 0)
            {
                timerActivate.Stop();
                btnGetCode.IsEnabled = true;
                second = 300;
            }
        }

        /// <summary>
        /// Checks the inputs in order and stops at the first failure with a message. On success the
        /// request button stays disabled until the countdown ends, so a new code can be requested
        /// only every five minutes.
        /// </summary>
        private async void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(tbxRegMobile.Text))
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("لطفا شماره تلفن همراه را وارد نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (string.IsNullOrEmpty(tbxSerial.Text))
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("لطفا سریال نرم افزار را وارد نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                // The length check must come before the prefix check, because Substring(0, 2)
                // would throw on a one-character number. For example 0912 fails here, while
                // 08123456789 passes here and then fails on the prefix.
                if (tbxRegMobile.Text.Length < 11)
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("شماره تلفن همراه نباید کمتر از 11 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }

                if (tbxRegMobile.Text.Substring(0, 2) != "09")
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("شماره تلفن همراه نادرست است", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }

                // The button is disabled before the await so a second click cannot send another
                // request while one is in flight; it is re-enabled at once only on failure or an exception.
                if (GetCodeCount < 3)
                {
                    btnGetCode.IsEnabled = false;
                    // Trims the serial in the box itself so the trimmed value is both sent now and
                    // used later by the copy button.
                    tbxSerial.Text = tbxSerial.Text.Trim();
                    var Activate_Response = await App.Active.GetActivationCodeSmSAsync(tbxSerial.Text, tbxRegMobile.Text);

                    if (Activate_Response.IsSuccess)
                    {
                        GetCodeCount++;
                        btnNextStep.IsEnabled = false;
                        timerActivate.Start();
                    }
                    else
                    {
                        btnGetCode.IsEnabled = true;
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show(Activate_Response.Message, "اخطار", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("تعداد دفعات دریافت کد بیشتر از حد مجاز است", "اخطار", PMBButtons.OK, PMBIcons.Error);
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                btnGetCode.IsEnabled = true;
                ErrorHandler.ErrorHandle(ex, true);
            }
        }

        /// <summary>
        /// Checks only when exactly four characters are present; because of &amp;&amp;,
        /// CheckActivateCode is not called for shorter or longer input.
        /// </summary>
        private void NtxVCode_NumberChanged(object sender, TextChangedEventArgs e)
        {
            if (ntxVCode.Text.Length == 4 && CheckActivateCode())
            {
                btnNextStep.IsEnabled = true;
            }
        }

        /// <summary>
        /// Advances the two-step flow. From the serial step it swaps panels, relabels the button
        /// and sets step to Information; from the information step it validates the company fields
        /// and, when all pass, starts activation. Each later call at the information step
        /// re-validates and calls Active again.
        /// </summary>
        private void NextStep()
        {
            switch (step)
            {
                case Step.SerialNumberVerificationCode:
                    {
                        griSerial.Visibility = Visibility.Collapsed;
                        btnCopyCode.Visibility = Visibility.Collapsed;

                        btnNextStep.Visibility = Visibility.Visible;
                        tbxMobile.Text = tbxRegMobile.Text;

                        btnNextStep.Content = "ثبت";
                        step = Step.Information;
                        griInformation.Visibility = Visibility.Visible;
                    }
                    break;
                case Step.Information:
                    // Minimum lengths are name 5, address 10 and phone 4 characters; each failure
                    // shows its own warning and leaves step unchanged.
                    if (string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tbxAddress.Text) || string.IsNullOrEmpty(tbxMobile.Text) || string.IsNullOrEmpty(tbxPhone.Text))
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show("لطفا تمام اطلاعات را کامل کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }

                    if (tbxName.Text.Length < 5)
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show("نام شرکت نباید کمتر از 5 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }

                    if (tbxAddress.Text.Length < 10)
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show("آدرس نباید کمتر از 10 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }

                    if (tbxPhone.Text.Length < 4)
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show("شماره تلفن نباید کمتر از 4 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }

                    Active();
                    break;
                default:
                    break;
            }
        }

        private void BtnNextStep_Click(object sender, RoutedEventArgs e)
        {
            NextStep();
        }

        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.softwarevendor.example"));
            }
            catch { }
        }

        /// <summary>
        /// All four PreviewTextInput handlers block typed non-digits; pasted text does not pass
        /// through here, which is why the TextChanged handlers also strip non-digits.
        /// </summary>
        private void tbxPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch { }
        }

        private void NtxMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch { }
        }

        private void ntxVCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch { }
        }

        /// <summary>
        /// Strips non-digits, then moves focus to the next control once the phone reaches eight
        /// digits; the mobile handlers do the same at eleven.
        /// </summary>
        private void tbxPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbxPhone.Text = System.Text.RegularExpressions.Regex.Replace(tbxPhone.Text, "[^0-9]", string.Empty);

            if (tbxPhone.Text.Length == 8)
            {
                BelroroUtils.Utils.GoToNextControl();
            }
        }

        private void NtxMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbxMobile.Text = System.Text.RegularExpressions.Regex.Replace(tbxMobile.Text, "[^0-9]", string.Empty);

            if (tbxMobile.Text.Length == 11)
            {
                BelroroUtils.Utils.GoToNextControl();
            }
        }

        private void tbxRegMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbxRegMobile.Text = System.Text.RegularExpressions.Regex.Replace(tbxRegMobile.Text, "[^0-9]", string.Empty);

            if (tbxRegMobile.Text.Length == 11)
            {
                BelroroUtils.Utils.GoToNextControl();
            }
        }

        private void tbxRegMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch { }
        }

        /// <summary>
        /// Copies the value App.Active.SetSerials produces from the entered serial to the
        /// clipboard. An empty serial does nothing, and any failure shows a message asking the user
        /// to check the serial.
        /// </summary>
        private void BtnCopyCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(tbxSerial.Text) == false)
                {
                    System.Windows.Clipboard.SetText(App.Active.SetSerials(tbxSerial.Text));
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("اطلاعات با موفقیت کپی شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "در زمان کپی اطلاعات خطا رخ داده است.\nلطفا سریال وارد شده را بررسی نمایید.");
            }
        }

        private void chxUseSecondServer_Checked(object sender, RoutedEventArgs e)
        {
            griServer.Visibility = Visibility.Visible;
        }

        private void chxUseSecondServer_Unchecked(object sender, RoutedEventArgs e)
        {
            griServer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Points cls_PublicClass at the entered address, then calls GetSoftwareNameAsync as a
        /// connection test and reports whether it succeeded; the button is disabled while the call
        /// runs.
        /// </summary>
        private async void btnChangeServer_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbxIP.Text) == false)
            {
                btnChangeServer.IsEnabled = false;
                cls_PublicClass.Change_ServerAddress(tbxIP.Text);
                var ss = await cls_PublicClass.GetSoftwareNameAsync();

                if (ss.IsSuccess == false)
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("ارتباط با سرور برقرار نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
                else
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show("اتصال به سرور با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }

                btnChangeServer.IsEnabled = true;
            }
            else
            {
                PersianMessageBox ms = new PersianMessageBox();
                ms.Show("لطفا آی پی یا دامنه مورد نظر را وارد نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
        }

        /// <summary>
        /// Sends the phone, address, App.SoftCode and App.CurPath to ActiveSerialAsync. A
        /// CodeResult of 200 means success; any other value shows the returned message. The result
        /// is stored in App.ActiveResult for every code except 100.
        /// </summary>
        private async void Active()
        {
            try
            {
                ActiveParam activeParam = new ActiveParam()
                {
                    CustomerTell = tbxPhone.Text,
                    CustomerAddress = tbxAddress.Text,
                    SoftCode = App.SoftCode,
                    ServerLocall = App.CurPath
                };


                RR = await App.Active.ActiveSerialAsync(activeParam);

                if (RR.CodeResult != 100)
                {
                    App.ActiveResult = RR;
                    if (RR.CodeResult == 200)
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show("برنامه با موفقیت فعال شد" + Environment.NewLine + RR.MessageResult, "فعال سازی", PMBButtons.OK, PMBIcons.Notification);
                        // Set before Close so Window_Closing treats activation as done and does
                        // not shut the application down.
                        ActivateCodeChecked = true;
                        Close();
                    }
                    else
                    {
                        PersianMessageBox ms = new PersianMessageBox();
                        ms.Show(RR.MessageResult , "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    PersianMessageBox ms = new PersianMessageBox();
                    ms.Show(RR.MessageResult, "خطا", PMBButtons.OK, PMBIcons.Error);

                }

            }
            catch (Exception ex)
            {
                // Being async void, this method has no caller that could receive an exception, so
                // failures in the call or the dialogs are handled here.
                ErrorHandler.ErrorHandle(ex, true);
            }
        }


        /// <summary>
        /// The two stages of the window, in the order NextStep moves through them.
        /// </summary>
        enum Step
        {
            SerialNumberVerificationCode,
            Information
        }
    }
}
