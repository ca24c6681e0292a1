/*
 * Runs a dialog that restores the database from a backup file chosen by the user. The browse
 * button writes the chosen path into tbxFileName, and the Enter key or the save button then calls
 * RestoreBackup. RestoreBackup checks that path, may take an automatic backup of the current
 * database, calls AccessDB.DatabaseRestore, and then calls Settings_Tbl before showing a result
 * message. Escape or the cancel button closes the window without restoring.
 */
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for RestoreFrm.xaml
    /// </summary>
    public partial class RestoreFrm : BelroroWindow
    {
        public RestoreFrm()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window and Return runs the same restore as the save button; all
            // other keys are ignored.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            else if (e.Key == Key.Return)
            {
                RestoreBackup();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            RestoreBackup();
        }

        private void BtnPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Choosing a file only fills the text box; nothing is restored until the user
                // confirms with Enter or the save button.
                System.Windows.Forms.OpenFileDialog saveFileDialog1 = new System.Windows.Forms.OpenFileDialog();

                saveFileDialog1.CheckPathExists = true;
                saveFileDialog1.RestoreDirectory = true;
                saveFileDialog1.Filter = "Backup Files|*.bac|All Files|*.*";

                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    tbxFileName.Text = saveFileDialog1.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل پشتیبان با خطا مواجه شد.");
            }
        }
    
        private void RestoreBackup()
        {
            if (!string.IsNullOrEmpty(tbxFileName.Text))
            {
                // An automatic backup of the current database is taken only when both a username
                // and a password are set; otherwise the restore overwrites the data with no prior
                // copy.
                if (!string.IsNullOrEmpty(App.Settings.AppPassword)
                    && !string.IsNullOrEmpty(App.Settings.AppUsername))
                {
                    //Create backup in current database
                    App.CreateAutoBackup();
                }

                if (AccessDB.DatabaseRestore(tbxFileName.Text))
                {
                    // If Select or Update throws, the same error message appears and the window
                    // stays open, even though DatabaseRestore has already succeeded.
                    try
                    {
                        Settings_Tbl.Select();

                        // The credential check is made again after Select; when both values are
                        // non-empty, App.Settings is passed to Settings_Tbl.Update.
                        if (!string.IsNullOrEmpty(App.Settings.AppPassword)
                        && !string.IsNullOrEmpty(App.Settings.AppUsername))
                        {
                            //Update settings
                            Settings_Tbl.Update(App.Settings);
                        }

                        new PersianMessageBox().Show("فایل پشتیبان با موفقیت بازیابی شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        Close();
                    }
                    catch (Exception)
                    {
                        new PersianMessageBox().Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    new PersianMessageBox().Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    return;
                }
            }
            else
            {
                // With an empty path the database is left untouched and only a warning is shown.
                new PersianMessageBox().Show("لطفا فایل پشتیبان را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
            }
        }
    }
}
