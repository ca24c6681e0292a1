/*
 * Lets the user choose a file path and back up the database to it. Save and the Enter key both run
 * CreateBackup, while Escape and Cancel close the window. The path button fills the text box from
 * a save dialog. CreateBackup first writes a settings row with some fields zeroed or emptied, runs
 * the backup, and then writes App.Settings back once the backup call returns.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BraveDor.Sources;
using BraveDor.Model;
using BraveDor.Windows;

namespace BraveDor.Windows
{
    public partial class BackupFrm
    { 
        public BackupFrm()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// Enter follows the same path as Save, so an empty path shows the warning instead of
        /// starting a backup.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
            else if (e.Key == Key.Enter)
                CreateBackup(); 
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            CreateBackup();
        }

        private void BtnPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The suggested name comes from App.GetBackupFileName, and any error from the
                // dialog goes to the error handler instead of propagating.
                var dlg = new System.Windows.Forms.SaveFileDialog
                              {
                                  CheckPathExists = true,
                                  RestoreDirectory = true,
                                  FileName = App.GetBackupFileName(),
                                  Filter = "Backup Files|*.bac|All Files|*.*"
                              };
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    tbxFileName.Text = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب مسیر فایل پشتیبان با خطا مواجه شد.");
            }
        }

        private void CreateBackup()
        {
            if (!string.IsNullOrEmpty(tbxFileName.Text))
            {
                // Writes the settings row with OCT set to zero and the title bar color, expiry and
                // backup date emptied, so the backup file holds these cleared values, while the
                // ID, credentials and versions are copied from App.Settings.
                Settings_Tbl.Update(new Settings_Tbl()
                {
                    ID = App.Settings.ID,
                    OCT = 0,
                    TitleBarColor = "",
                    ExpairDate = "",
                    AppColor = App.Settings.AppColor,
                    AppPassword = App.Settings.AppPassword,
                    AppUsername = App.Settings.AppUsername,
                    AppVersion = App.Settings.AppVersion,
                    DatabaseBackupDate = "",
                    DatabaseVersion = App.Settings.DatabaseVersion
                });
                if (BelroroUtils.AccessDB.CreateDatabaseBackup(tbxFileName.Text))
                {
                    new PersianMessageBox().Show("فایل پشتیبان با موفقیت ذخیره شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    Close();
                }
                else
                    new PersianMessageBox().Show("ذخیره فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                // Runs on both the success and failure branches, overwriting the temporary row
                // with the unchanged in-memory App.Settings.
                Settings_Tbl.Update(App.Settings);

            }
            else
                new PersianMessageBox().Show("لطفا مسیر فایل پشتیبان را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
        }
    }
}
