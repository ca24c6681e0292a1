/*
 * Shows a modal message box whose caption, text, button set and icon are chosen per call, and
 * reports which button closed it. Show configures the window, blocks in ShowDialog, and returns
 * the Result field that the button handlers set before they close the window. A closed WPF window
 * cannot be shown again, so every message needs a new instance, which is what the callers here
 * create.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for PersianMessageBox.xaml
    /// </summary>
    public partial class PersianMessageBox : Sources.BelroroWindow
    {
        /// <summary>
        /// Starts as Cancel, so closing with Escape or the title bar, or closing a box that has no
        /// buttons, returns Cancel.
        /// </summary>
        PMBResult Result = PMBResult.Cancel;

        public PersianMessageBox()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) this.Close();
        }

        /// <summary>
        /// Makes visible only the buttons of the chosen set and marks one as IsDefault so Enter
        /// presses it. That button is OK, or Yes, or Cancel when Cancel is the only button.
        /// </summary>
        public PMBResult Show(string text, string title = "پیام", PMBButtons Button = PMBButtons.OK, PMBIcons Icon = PMBIcons.None)
        {
            Title = title;
            tbkDesc.Text = text;
            switch (Button)
            {
                // None shows no button, so Escape or the window's close button is the only way
                // out, and the result is Cancel.
                case PMBButtons.None:
                    break;
                case PMBButtons.OK:
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.IsDefault = true;
                    break;
                case PMBButtons.YesNo:
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnYes.IsDefault = true;
                    break;
                case PMBButtons.Cancel:
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsDefault = true;
                    break;
                case PMBButtons.OKCancel:
                    btnOK.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnOK.IsDefault = true;
                    break;
                case PMBButtons.YesNoCancel:
                    btnNo.Visibility = Visibility.Visible;
                    btnYes.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnYes.IsDefault = true;
                    break;
                default:
                    break;
            }

            switch (Icon)
            {
                case PMBIcons.Error:
                    imgIcon.Source = new BitmapImage(new Uri(@"..\Images\Error.png", UriKind.Relative));
                    break;
                case PMBIcons.Warning:
                    imgIcon.Source = new BitmapImage(new Uri(@"..\Images\Warning.png", UriKind.Relative));
                    break;
                case PMBIcons.Notification:
                    imgIcon.Source = new BitmapImage(new Uri(@"..\Images\Notification.png", UriKind.Relative));
                    break;
                case PMBIcons.Information:
                    imgIcon.Source = new BitmapImage(new Uri(@"..\Images\Information.png", UriKind.Relative));
                    break;
                case PMBIcons.Question:
                    imgIcon.Source = new BitmapImage(new Uri(@"..\Images\QuestionM.png", UriKind.Relative));
                    break;
                // None leaves the image without a source.
                case PMBIcons.None:
                    break;
                default:
                    break;
            }

            // ShowDialog blocks until a button handler or Escape closes the window; only then is
            // Result read and returned.
            this.ShowDialog();

            return Result;
        }

        /// <summary>
        /// Each handler stores its result before Close, so Show returns that value after ShowDialog
        /// ends.
        /// </summary>
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = PMBResult.Yes;
            this.Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = PMBResult.No;
            this.Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = PMBResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = PMBResult.Cancel;
            this.Close();
        }
    }
}
