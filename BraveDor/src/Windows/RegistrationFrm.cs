/*
 * This window walks a user through three steps (customer information, serial number and a
 * four-digit verification code) by switching which of three grids is visible and recording the
 * current position in the step field. BtnNextStep_Click validates and advances, and
 * BtnPrevStep_Click goes back. In the code step, BtnGetCode_Click requests a code and starts a
 * 120-second countdown, and typing four digits starts a short delay after which CheckActivateCode
 * compares the entry with ActiveSerial.ActiveCode. Submitting then derives PhysicalCode through
 * setSerials, sends it with the customer fields through ActiveSerialAsync, and ActiveSoftware
 * checks and saves the reply held in the shared RR field. Closing the window before
 * ActivateCodeChecked is set shuts the whole application down.
 */
using ActiveSerial;
using BraveDor.Sources;
using PrileTro;
using BelroroUtils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for Registration_Frm.xaml
    /// </summary>
    public partial class RegistrationFrm : BelroroWindow
    {
        /// <summary>
        /// Counts successful code requests only. Once it reaches 3, the next click on the get-code
        /// button shuts the application down.
        /// </summary>
        int GetCodeCount = 0;
        /// <summary>
        /// Remaining seconds for the timerActivate countdown. It is reset to 120 when the countdown
        /// ends, when a code matches, and when the code step is entered.
        /// </summary>
        int second = 120;
        /// <summary>
        /// Ticks left before a typed code is checked. With one-second ticks, starting at 3 and
        /// stopping only below 0, the check runs on the fourth tick, about four seconds after the
        /// fourth digit.
        /// </summary>
        int textsecond = 3;
        /// <summary>
        /// Filled by setSerials at submit time and kept in a field because ActiveSoftware encrypts
        /// it again to compare with the server reply.
        /// </summary>
        string PhysicalCode = "";
        /// <summary>
        /// Set only after a successful activation, just before Close. Window_Closing reads it to
        /// decide whether to end the application.
        /// </summary>
        public bool ActivateCodeChecked = false;
        /// <summary>
        /// Steps run in the order Information, SerialNumber, VerificationCode, shown by
        /// griInformation, griSerial and griSMS respectively.
        /// </summary>
        private enum Step { Information, SerialNumber, VerificationCode }
        private Step step = Step.Information;
        private DispatcherTimer timerActivate = new DispatcherTimer();
        private DispatcherTimer timerDisableText = new DispatcherTimer();
        /// <summary>
        /// One instance is shared by every handler. Its ActiveCode is what both CheckActivateCode
        /// and the VerificationCode step compare the typed code against.
        /// </summary>
        Active ActiveSerial = new Active();
        /// <summary>
        /// Starts as the result passed to the constructor and is used to prefill fields.
        /// GetActiveCode replaces it with the server reply, which ActiveSoftware then examines.
        /// </summary>
        ReturnTheResult RR = new ReturnTheResult();
        /// <summary>
        /// مقدار دهی اولیه
        /// </summary>
        /// <param name="returnTheResult">اگر از سمت کاربر سريال کامل وارد شود</param>
        public RegistrationFrm(ReturnTheResult returnTheResult)
        {
            // Stored here and read later by LoadInformation when the window's Loaded event fires.
            RR = returnTheResult;
            InitializeComponent();
            // Both timers tick once per second: timerActivate drives the visible countdown and
            // timerDisableText the delay before checking a typed code.
            timerActivate.Interval = new TimeSpan(0, 0, 1);
            timerActivate.Tick += timerActivate_Tick;
            timerDisableText.Interval = new TimeSpan(0, 0, 1);
            timerDisableText.Tick += timerDisableText_Tick;
        }

        /// <summary>
        /// بارگذاری صفحه
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadInformation();
        }
        /// <summary>
        /// بارگذاری اطلاعات اولیه هنگام فعال سازی به صورت خودکاربعد از ثبت سریال مرحله قبل
        /// </summary>
        private void LoadInformation()
        {
            // Fields are prefilled only when a previous result exists with a non-blank serial;
            // otherwise the form stays empty.
            if (RR == null)
                return;
            if (RR.headerSerialResult == null)
                return;
            if (!string.IsNullOrWhiteSpace(RR.headerSerialResult.Serial))
            {
                tbxName.Text = RR.customerResult.CustomerName;
                ntxMobile.Text = RR.customerResult.Mobile;
                tbxAddress.Text = RR.customerResult.Address;
                tbxSerial.Text = RR.headerSerialResult.Serial;
                // Tell is split into a three-character area code and the rest, e.g. "02112345678"
                // becomes code "021" and number "12345678". A shorter Tell makes the first
                // Substring throw before either field is set, and the empty catch ignores it.
                if (!string.IsNullOrEmpty(RR.customerResult.Tell))
                    try
                    {
                        ntxPhone.Text = RR.customerResult.Tell.Substring(3);
                        ntxPhoneCode.Text = RR.customerResult.Tell.Substring(0, 3);
                    }
                    catch { }
            }
        }
        /// <summary>
        /// بستن صفحه با کلید Escape
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }
        /// <summary>
        /// بستن صفحه
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// مقابله کدهای فعال سازی
        /// </summary>
        /// <returns></returns>
        private bool CheckActivateCode()
        {
            // On a match, stops both timers, resets both counters, and locks the code box and the
            // get-code and back buttons, leaving only the next button enabled to finish
            // registration. On a mismatch, re-enables the box so the user can retype.
            if (ntxVCode.Text == ActiveSerial.ActiveCode.ToString())
            {
                second = 120;
                textsecond = 3;
                timerActivate.Stop();
                timerDisableText.Stop();
                btnGetCode.IsEnabled = false;
                btnPrevStep.IsEnabled = false;
                btnNextStep.IsEnabled = true;
                ntxVCode.IsEnabled = false;
                new PersianMessageBox().Show("کد فعال سازی صحیح است. لطفا برای تکمیل ثبت نام برروی دکمه ثبت کلیک کنید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            else
            {
                ntxVCode.IsEnabled = true;
                new PersianMessageBox().Show("کد فعال سازی نادرست است", "خطا", PMBButtons.OK, PMBIcons.Error);
                return false;
            }
        }
        /// <summary>
        /// Shows the time and then decrements it, e.g. second = 75 displays minutes 1 and seconds
        /// 15. After 0 has been shown, second drops below 0, the countdown stops and the get-code
        /// button is enabled again for another request.
        /// </summary>
        private void timerActivate_Tick(object sender, EventArgs e)
        {
            TimeSpan time = TimeSpan.FromSeconds(second);
            tbkTimer.Text = "زمان باقی مانده : " + time.Minutes.ToString() + ":" + time.Seconds.ToString();
            second--;
            if (second < 0)
            {
                timerActivate.Stop();
                btnGetCode.IsEnabled = true;
                second = 120;
            }
        }
        /// <summary>
        /// Counts down from textsecond (see that field). When it finishes, it resets to 3 and runs
        /// CheckActivateCode, which already enables the next button itself on success.
        /// </summary>
        private void timerDisableText_Tick(object sender, EventArgs e)
        {
            textsecond--;
            if (textsecond < 0)
            {
                textsecond = 3;
                timerDisableText.Stop();
                if (CheckActivateCode())
                    btnNextStep.IsEnabled = true;
            }
        }
        /// <summary>
        /// عملیات دریافت کد فعال سازی
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            // Only successful requests increment GetCodeCount, so failures do not use up the three
            // allowed requests. A fourth attempt after three successes ends the application.
            if (GetCodeCount < 3)
            {
                // Disabled during the awaited call to prevent repeated requests. It is re-enabled
                // here on failure or by timerActivate when the countdown expires.
                btnGetCode.IsEnabled = false;
                // The trimmed text is written back so the same serial is sent here and later to
                // setSerials.
                tbxSerial.Text = tbxSerial.Text.Trim();
                var res = await ActiveSerial.GetActivationCodeSmSAsync(tbxSerial.Text, ntxMobile.Text);
                if (res.IsSuccess)
                {
                    GetCodeCount++;
                    // Next and back stay disabled while waiting for the code; CheckActivateCode
                    // re-enables next on a match.
                    btnNextStep.IsEnabled = false;
                    btnPrevStep.IsEnabled = false;
                    timerActivate.Start();
                }
                else
                {
                    btnGetCode.IsEnabled = true;
                    btnPrevStep.IsEnabled = true;
                    new PersianMessageBox().Show(res.Message, "اخطار", PMBButtons.OK, PMBIcons.Error);
                }
            }
            else
            {
                new PersianMessageBox().Show("تعداد دفعات دریافت کد بیشتر از حد مجاز است", "اخطار", PMBButtons.OK, PMBIcons.Error);
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// بررسی کد فعال سازی پس از ورود کامل آن
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NtxVCode_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Fires only at exactly four characters. The null check covers the event being raised
            // before the named field is assigned.
            if (ntxVCode != null && ntxVCode.Text.Length == 4)
            {
                // The box is locked so the input cannot change during the delay; CheckActivateCode
                // unlocks it again on a mismatch.
                ntxVCode.IsEnabled = false;
                btnNextStep.IsEnabled = false;
                btnPrevStep.IsEnabled = false;
                timerDisableText.Start();
            }
        }
        /// <summary>
        /// بازگشت به مرحله قبل
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPrevStep_Click(object sender, RoutedEventArgs e)
        {
            // Information has no case because the back button is hidden on that step.
            switch (step)
            {
                case Step.SerialNumber:
                    griSMS.Visibility = Visibility.Hidden;
                    griSerial.Visibility = Visibility.Hidden;
                    griInformation.Visibility = Visibility.Visible;
                    step = Step.Information;
                    btnPrevStep.Visibility = Visibility.Hidden;
                    btnNextStep.Content = "بعدی";
                    btnNextStep.IsEnabled = true;
                    break;
                case Step.VerificationCode:
                    griSMS.Visibility = Visibility.Hidden;
                    griSerial.Visibility = Visibility.Visible;
                    griInformation.Visibility = Visibility.Hidden;
                    step = Step.SerialNumber;
                    btnPrevStep.Visibility = Visibility.Visible;
                    btnNextStep.Content = "بعدی";
                    btnNextStep.IsEnabled = true;
                    // The copy button is shown only during the verification step, so leaving that
                    // step hides it.
                    btnCopyCode.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// کنترل تری خروج از نصب زمانی که روند فعال سازی کامل نشده باشد
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
              // Escape, the cancel button and the title bar all close the window through here.
              // Before activation this ends the application; afterwards only this window closes.
              if (!ActivateCodeChecked)
                  Application.Current.Shutdown();
        }
        /// <summary>
        /// بررسی داده های مراحل ثبت نام و فعال سازی
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNextStep_Click(object sender, RoutedEventArgs e)
        {
            switch (step)
            {
                case Step.Information:
                    // Checks run in order, and the first failure shows a warning and leaves the
                    // user on this step. Empty fields are caught first, so the later length checks
                    // and index reads see non-empty text.
                    if (string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tbxAddress.Text) || string.IsNullOrEmpty(ntxMobile.Text) || string.IsNullOrEmpty(ntxPhone.Text) || string.IsNullOrEmpty(ntxPhoneCode.Text))
                    {
                        new PersianMessageBox().Show("لطفا تمام اطلاعات را کامل کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    if (tbxName.Text.Length < 5)
                    {
                        new PersianMessageBox().Show("نام شرکت نباید کمتر از 5 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    if (tbxAddress.Text.Length < 10)
                    {
                        new PersianMessageBox().Show("آدرس نباید کمتر از 10 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    if (ntxPhoneCode.Text.Length < 3)
                    {
                        new PersianMessageBox().Show("کد تلفن نباید کمتر از 3 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    // The length check above guarantees index 0 exists. "021" passes; "210" and
                    // "000" fail.
                    if (ntxPhoneCode.Text[0] != '0' || ntxPhoneCode.Text == "000")
                    {
                        new PersianMessageBox().Show("کد تلفن نادرست است.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    if (ntxPhone.Text.Length < 8)
                    {
                        new PersianMessageBox().Show("شماره تلفن نباید کمتر از 8 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    // The mobile number must have at least 11 digits and start with "09", e.g.
                    // "09121234567". The length check makes indexes 0 and 1 safe.
                    if (ntxMobile.Text.Length < 11)
                    {
                        new PersianMessageBox().Show("شماره تلفن همراه نباید کمتر از 11 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    if (ntxMobile.Text[0] != '0' || ntxMobile.Text[1] != '9')
                    {
                        new PersianMessageBox().Show("شماره تلفن همراه نادرست است", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        return;
                    }
                    tbkMoblie.Text = "شماره تلفن همراه : " + ntxMobile.Text;
                    griSMS.Visibility = Visibility.Hidden;
                    griSerial.Visibility = Visibility.Visible;
                    griInformation.Visibility = Visibility.Hidden;
                    btnPrevStep.Visibility = Visibility.Visible;
                    btnNextStep.Content = "بعدی";
                    step = Step.SerialNumber;
                    break;
                case Step.SerialNumber:
                    // Entering the code step clears the code box, the timer text and both counters
                    // so a previous attempt does not carry over. Next stays disabled until a code
                    // matches.
                    griSMS.Visibility = Visibility.Visible;
                    griSerial.Visibility = Visibility.Hidden;
                    griInformation.Visibility = Visibility.Hidden;
                    btnPrevStep.Visibility = Visibility.Visible;
                    btnCopyCode.Visibility = Visibility.Visible;
                    btnNextStep.Content = "ثبت";
                    btnNextStep.IsEnabled = false;
                    btnGetCode.IsEnabled = true;
                    ntxVCode.IsEnabled = true;
                    ntxVCode.Text = "";
                    tbkTimer.Text = "00:00";
                    second = 120;
                    textsecond = 3;
                    step = Step.VerificationCode;
                    break;
                case Step.VerificationCode:
                    // The code is compared again at submit time before any hardware or server work
                    // starts.
                    if (ntxVCode.Text == ActiveSerial.ActiveCode.ToString())
                    {
                        if (!string.IsNullOrWhiteSpace(tbxSerial.Text))
                        {
                            // Both buttons stay disabled while the hardware data is read and the
                            // server is called. Each failure path below and the end of
                            // GetActiveCode re-enable them.
                            btnNextStep.IsEnabled = false;
                            btnPrevStep.IsEnabled = false;
                            tbxSerial.Text = tbxSerial.Text.Trim();
                            try
                            {
                                PhysicalCode = ActiveSerial.setSerials(tbxSerial.Text);
                            }
                            catch (Exception ex)
                            {
                                btnNextStep.IsEnabled = true;
                                btnPrevStep.IsEnabled = true;
                                ErrorHandler.ErrorHandleCustomMessage(ex, "در زمان دریافت اطلاعات سخت افزار خطا رخ داده است.");
                                return;
                            }
                            if (!string.IsNullOrEmpty(PhysicalCode))
                            {
                                // GetActiveCode is async void and is not awaited, so this handler
                                // returns at once while the buttons stay disabled until it
                                // finishes.
                                GetActiveCode(PhysicalCode);
                            }
                            else
                            {
                                btnNextStep.IsEnabled = true;
                                btnPrevStep.IsEnabled = true;
                                new PersianMessageBox().Show("عدم دسترسی به اطلاعات سخت افزار\nدر زمان فعال سازی خطا رخ داده است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                            }
                        }
                        else
                        {
                            new PersianMessageBox().Show("لطفا ابتدا سریال دریافت شده را ثبت نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                        }
                    }
                    else
                    {
                        new PersianMessageBox().Show("کد فعال سازی نادرست است", "خطا", PMBButtons.OK, PMBIcons.Error);
                        return;
                    }
                    break;
            }
        }
        private async void GetActiveCode(string PhysicalCode)
        {
            try
            {
                RR = new ReturnTheResult();
                // Sends PhysicalCode, the name, the area code joined with the phone number (e.g.
                // "021" + "12345678" gives "02112345678"), the mobile, the address and
                // App.SoftCode. The reply replaces RR.
                RR = await ActiveSerial.ActiveSerialAsync(PhysicalCode, tbxName.Text, ntxPhoneCode.Text + ntxPhone.Text, ntxMobile.Text, tbxAddress.Text, App.SoftCode);
                // Only result code 200 goes on to ActiveSoftware; any other code shows the
                // server's message.
                if (RR.CodeResult == 200)
                {
                    if (ActiveSoftware())
                    {
                        ActivateCodeChecked = true;
                        // The flag is set before Close so that Window_Closing does not shut the
                        // application down.
                        this.Close();
                    }
                }
                else
                {
                    new PersianMessageBox().Show(RR.MessageResult, "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "خطا در ارتباط با سرور\nلطفا اتصال به اینترنت خود را بررسی و از خاموش بودن فایروال مطمئن شوید.");
            }
            // Reached on every path, including after a failure or an exception, so the user can
            // retry.
            btnNextStep.IsEnabled = true;
            btnPrevStep.IsEnabled = true;
        }
        /// <summary>
        /// عملیات فعال سازی نرم افزار برای دفعات بعدی
        /// </summary>
        /// <returns></returns>
        private bool ActiveSoftware()
        {
            try
            {
                // For any code other than 100, the reply's SiteSerial must equal the encrypted
                // PhysicalCode, and RR is then saved through EncryptAndSerialize. A mismatch or a
                // failed save returns false. Code 100 skips this block.
                if (RR.CodeResult != 100)
                {
                    string code = PrileTro.CryptorEngine.Encrypt(PhysicalCode, true);
                    if (code == RR.bodySerialResult.SiteSerial)
                    {
                        if (!ActiveSerial.EncryptAndSerialize<ReturnTheResult>(RR))
                        {
                            new PersianMessageBox().Show("در هنگام ثبت نرم افزار خطا رخ داده است.\nلطفا پوشه نرم افزار را بررسی نمایید تا کاربر جاری ویندوز تمام دسترسی های لازم را برای تغییر پوشه داشته باشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                            return false;
                        }
                    }
                    else
                    {
                        // The server's message is preferred; a generic invalid-code message is
                        // used when it is empty.
                        if (RR.MessageResult != "")
                        {
                            new PersianMessageBox().Show(RR.MessageResult, "اخطار", PMBButtons.OK, PMBIcons.Error);
                        }
                        else
                        {
                            new PersianMessageBox().Show("کد فعال سازی نامعتبر می باشد", "اخطار", PMBButtons.OK, PMBIcons.Error);
                        }
                        return false;
                    }
                }
                // Only code 200 returns true and publishes RR to App.ActiveResult. Any other code
                // shows the message and falls through to return false.
                if (RR.CodeResult != 200)
                {
                    new PersianMessageBox().Show(RR.MessageResult, "اخطار", PMBButtons.OK, PMBIcons.Error);
                }
                else
                {
                    new PersianMessageBox().Show("برنامه با موفقیت فعال شد" + Environment.NewLine + RR.MessageResult, "فعال سازی", PMBButtons.OK, PMBIcons.Notification);
                    App.ActiveResult = RR;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "خطا در عملیات");
            }
            return false;
        }
        /// <summary>
        /// باز شدن صفحه وب سایت نرم افزار
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the site with the system's default handler; any failure to start it is
                // ignored.
                Process.Start(new ProcessStartInfo(@"http://www.registration-software.example"));
            }
            catch { }
        }
        /// <summary>
        /// Next step when completed phoneCode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NtxPhoneCode_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Moves focus automatically when the area code reaches 3 digits, matching the minimum
            // checked in BtnNextStep_Click.
            if (ntxPhoneCode != null && ntxPhoneCode.Text.Length == 3)
                Utils.GoToNextControl();
        }
        /// <summary>
        /// Next step when completed phone
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NtxPhone_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Moves focus automatically at 8 digits, the minimum phone length checked in
            // BtnNextStep_Click.
            if (ntxPhone != null && ntxPhone.Text.Length == 8)
                Utils.GoToNextControl();
        }
        /// <summary>
        /// Next step when completed phoneNumber
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NtxMobile_NumberChanged(object sender, TextChangedEventArgs e)
        {
            // Moves focus automatically at 11 digits, the minimum mobile length checked in
            // BtnNextStep_Click.
            if (ntxMobile != null && ntxMobile.Text.Length == 11)
                Utils.GoToNextControl();
        }
        /// <summary>
        /// Copy Physical Information
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCopyCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty serial does nothing. Otherwise the hardware-based value is recomputed
                // from the serial box rather than read from PhysicalCode, and any exception from
                // setSerials or the clipboard is reported.
                if (!string.IsNullOrEmpty(tbxSerial.Text))
                {
                    Clipboard.SetText(ActiveSerial.setSerials(tbxSerial.Text));
                    new PersianMessageBox().Show("اطلاعات با موفقیت کپی شد!", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "در زمان کپی اطلاعات خطا رخ داده است.\nلطفا سریال وارد شده را بررسی نمایید.");
            }
        }
    }
}
