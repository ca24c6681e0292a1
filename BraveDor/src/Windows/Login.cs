using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : BelroroWindow
    {
        private bool login;

        public Login()
        {
            InitializeComponent();


            try
            {
                CheckActive();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "در هنگام بارگذاری فایل ها، نرم افزار با مشکل مواجه شده است.\n لطفا با پشتیبانی تماس بگیرید.");
                Application.Current.Shutdown();
            }

            if (tbxUsername != null) tbxUsername.Focus();
            if (btnEnter != null) btnEnter.IsEnabled = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                Close();
                return;
            }

            if(e.Key == Key.Return)
            {
                CheckLogin();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void BtnEnter_Click(object sender, RoutedEventArgs e)
        {
            CheckLogin();
        }
        private void CheckLogin()
        {
            Settings_Tbl setting = Settings_Tbl.Select();
            if(setting != null)
            {
                //reset the application credentials to the defaults
                if(tbxUsername.Text == "<RESET_USERNAME>" && pbxPassword.Password == "<RESET_PASSWORD>")
                {
                    setting.AppUsername = "admin";
                    setting.AppPassword = "1";
                    if (Settings_Tbl.Update(setting))
                    {
                        App.Settings.AppUsername = setting.AppUsername;
                        App.Settings.AppPassword = setting.AppPassword;
                        tbxUsername.Text = "admin";
                        pbxPassword.Password = "1";
                        new PersianMessageBox().Show(" نام کاربری شما به Admin و رمز عبور به 1 تغییر یافت.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    }
                    return;
                }
                
                if (setting.AppUsername == tbxUsername.Text && setting.AppPassword == pbxPassword.Password)
                {
                    new MainWindow(setting).Show();
                    login = true;
                    Close();
                }
                else
                {
                    new PersianMessageBox().Show("رمز عبور یا نام کاربری وارد شده نادرست است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!login)
            {
                App.Backup();
            }
        }

        private void CheckActive()
        {
            ActiveSerial.Cls_ReturnCheckActive result = new ActiveSerial.Active().ChkActiveProgram(App.SoftCode);


            if (result.ResultCode != 200)
            {
                if (result.Message_FA != "برنامه فعال سازی نشده است")
                {
                    new PersianMessageBox().Show(result.Message_FA, "اخطار", PMBButtons.OK, PMBIcons.Error);
                }
                OpenActiveForm(result.@return);
            }
            else
            {
                App.ActiveResult = result.@return;
            }
        }

        private void OpenActiveForm(ActiveSerial.ReturnTheResult theResult)
        {
            RegistrationFrm _registrationForm = new RegistrationFrm(theResult);
            _registrationForm.ShowDialog();

            if ((!_registrationForm.ActivateCodeChecked))
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
