/*
 * Lets the user pick a backup file and restore the database from it. The path is set only through
 * the file dialog, and both Enter and the save button run RestoreBackup. When both an application
 * username and password are set, an automatic backup is made before the restore, and App.Settings
 * is written back afterwards.
 */
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using System;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;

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

        /// <summary>
        /// Enter starts the restore just like the save button; Escape closes without restoring.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            else if (e.Key == Key.Return)
            {
                // Enter behaves like the restore button, so an empty path shows the reminder
                // instead.
                RestoreBackup();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            RestoreBackup();
        }

        /// <summary>
        /// Lists .bac files first, with all files as a second choice; cancelling leaves the current
        /// path unchanged. RestoreDirectory puts the working directory back after the dialog
        /// closes.
        /// </summary>
        private void BtnPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();
                openFileDialog.CheckPathExists = true;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Filter = "Backup Files|*.bac|All Files|*.*";

                // Cancelling keeps any previously chosen path.
                if (openFileDialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    tbxFileName.Text = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل پشتیبان با خطا مواجه شد.");
            }
        }


        /// <summary>
        /// An empty path only shows a reminder. Otherwise the steps run in order: the optional
        /// automatic backup, DatabaseRestore, then the settings step. The window closes only when
        /// all of them succeed; a false result or an exception in the settings step shows the same
        /// error and keeps the window open.
        /// </summary>
        private void RestoreBackup()
        {
            if (string.IsNullOrEmpty(tbxFileName.Text) == false)
            {
                // The current data is backed up only when both credentials are set; otherwise it
                // is overwritten without a backup.
                if (!string.IsNullOrEmpty(App.Settings.AppPassword) && !string.IsNullOrEmpty(App.Settings.AppUsername))
                {
                    //Create backup in current database
                    App.CreateAutoBackup();
                }

                // On failure the dialog stays open so another file can be chosen.
                if (AccessDB.DatabaseRestore(tbxFileName.Text))
                {
                    try
                    {
                        // Select runs before Update; when credentials were set, App.Settings is
                        // then written back through Settings_Tbl.
                        // This runs before the settings write-back and inside the try, so if it
                        // throws, the error message is shown and the dialog stays open.
                        Settings_Tbl.Select();
                        if (!string.IsNullOrEmpty(App.Settings.AppPassword) && !string.IsNullOrEmpty(App.Settings.AppUsername))
                        {
                            //Update settings
                            if (!Settings_Tbl.Update(App.Settings))
                            {
                                new PersianMessageBox().Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                                return;
                            }
                        }
                        PersianMessageBox persianMessageBox = new PersianMessageBox();
                        persianMessageBox.Show("فایل پشتیبان با موفقیت بازیابی شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        this.Close();
                    }
                    catch (Exception)
                    {
                        PersianMessageBox persianMessageBox = new PersianMessageBox();
                        persianMessageBox.Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }

                }
                else
                {
                    PersianMessageBox persianMessageBox = new PersianMessageBox();
                    persianMessageBox.Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            else
            {
                PersianMessageBox persianMessageBox = new PersianMessageBox();
                persianMessageBox.Show("لطفا فایل پشتیبان را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
            }
        }

    }
}
