/*
 * Provides a window for recording, editing, deleting and searching personnel permissions, backed
 * by the static Personnel_Tbl and Permission_Tbl data methods. The constructor queues the data
 * load so the window can open first, and fills the personnel combo box and the permissions grid.
 * Selecting a grid row copies its values into the input controls; Register and Edit validate those
 * controls and then write them back. The type and LMType combo boxes change which inputs are
 * shown: choosing a non-hourly LMType hides the time pickers and fills them with "00:00".
 * EmptyFields is the shared reset used after each successful change and by the New button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using DorlaVia;
using BraveDor.Model;
using BelroroUtils;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for PermissionFrm.xaml
    /// </summary>
    public partial class PermissionFrm
    {
        /// <summary>
        /// Personnel loaded once at startup; it is the combo box's source and is also handed to
        /// Permission_Tbl.
        /// </summary>
        private List<Personnel_Tbl> PersonnelList;
        /// <summary>
        /// Rows shown in the grid. Insert reloads it from the database, Delete removes from it in
        /// place, and Edit changes its items directly.
        /// </summary>
        private List<Permission_Tbl> PermissionList;
        public PermissionFrm()
        {
            InitializeComponent();
            // The load runs at Background priority after the constructor returns, so the window
            // can render before the database calls finish. Any failure is passed to ErrorHandler
            // and leaves the controls empty.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    this.PersonnelList = Personnel_Tbl.SelectAll();
                    this.cbxSelPersonnel.ItemsSource = this.PersonnelList;
                    this.cbxSelPersonnel.DisplayMemberPath = "SearchName";

                    this.PermissionList = Permission_Tbl.SelectAll();
                    // The static list on Permission_Tbl is set before the grid is bound, so
                    // anything Permission_Tbl reads from it while rows display already sees the
                    // loaded personnel.
                    Permission_Tbl.PersonnelList = this.PersonnelList;
                    this.dgrPermission.ItemsSource = this.PermissionList;

                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }));
        }

        /// <summary>
        /// Escape closes the window from any focused control.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        #region Methods

        private void EmptyFields()
        {
            this.cbxType.Text = "";
            this.cbxLMType.Text = "";

            this.cbxSelPersonnel.SelectedIndex = -1;
            this.cbxType.SelectedIndex = -1;
            this.cbxLMType.SelectedIndex = -1;

            this.pdpBDate.DateString = "";
            this.pdpEDate.DateString = "";
            this.tpiBTime.Text = "";
            this.tpiETime.Text = "";
        }

        #endregion

        #region Events

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves a new permission. All seven inputs are required. The end date may equal the begin
        /// date, because only a strictly earlier end date is rejected.
        /// </summary>
        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            if (
                string.IsNullOrEmpty(this.pdpBDate.DateString) ||
                string.IsNullOrEmpty(this.pdpEDate.DateString) ||
                string.IsNullOrEmpty(this.tpiBTime.Text) ||
                string.IsNullOrEmpty(this.tpiETime.Text) ||
                this.cbxSelPersonnel.SelectedIndex == -1 ||
                this.cbxType.SelectedIndex == -1 ||
                this.cbxLMType.SelectedIndex == -1)
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);

                return;
            }

            if (this.pdpEDate.Date < this.pdpBDate.Date)
            {
                new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);

                return;
            }

            try
            {
                // Type and LMType come from the Tag of the chosen ComboBoxItem; a Tag that is not
                // an integer throws into the catch below. When LMType index 0 is chosen, the begin
                // date is also stored as the end date, so such a record spans one day. For
                // example, begin 1402/05/10 with end 1402/05/12 saves EndDate 1402/05/10.
                var permission = new Permission_Tbl()
                {
                    PersonnelID = (this.cbxSelPersonnel.SelectedItem as Personnel_Tbl).ID,
                    Type = int.Parse((this.cbxType.SelectedItem as ComboBoxItem).Tag.ToString()),
                    LMType = int.Parse((this.cbxLMType.SelectedItem as ComboBoxItem).Tag.ToString()),
                    BeginDate = this.pdpBDate.DateString,
                    EndDate = this.cbxLMType.SelectedIndex == 0 ? this.pdpBDate.DateString : this.pdpEDate.DateString,
                    BeginTime = this.tpiBTime.Text,
                    EndTime = this.tpiETime.Text
                };
                if (Permission_Tbl.Insert(permission))
                {
                    // Reloading from the database, instead of adding the local object, makes the
                    // grid show the stored row. Clearing ItemsSource first makes the grid rebind.
                    this.dgrPermission.ItemsSource = null;
                    this.PermissionList = Permission_Tbl.SelectAll();
                    this.dgrPermission.ItemsSource = this.PermissionList;

                    this.EmptyFields();

                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorHandleCustomMessage(exc, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Overwrites the selected row's fields with the inputs and saves it, using the same
        /// validation as BtnReg_Click.
        /// </summary>
        private void BtnEdi_Click(object sender, RoutedEventArgs e)
        {
            if (this.dgrPermission.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا سطر مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);

                return;
            }

            if (
                string.IsNullOrEmpty(this.pdpBDate.DateString) ||
                string.IsNullOrEmpty(this.pdpEDate.DateString) ||
                string.IsNullOrEmpty(this.tpiBTime.Text) ||
                string.IsNullOrEmpty(this.tpiETime.Text) ||
                this.cbxSelPersonnel.SelectedIndex == -1 ||
                this.cbxType.SelectedIndex == -1 ||
                this.cbxLMType.SelectedIndex == -1)
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);

                return;
            }

            if (this.pdpEDate.Date < this.pdpBDate.Date)
            {
                new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);

                return;
            }

            try
            {
                // The selected grid item is changed in place, so PermissionList already holds the
                // new values even if Update returns false.
                var permission = this.dgrPermission.SelectedItem as Permission_Tbl;
                permission.PersonnelID = (this.cbxSelPersonnel.SelectedItem as Personnel_Tbl).ID;
                permission.Type = int.Parse((this.cbxType.SelectedItem as ComboBoxItem).Tag.ToString());
                permission.LMType = int.Parse((this.cbxLMType.SelectedItem as ComboBoxItem).Tag.ToString());
                permission.BeginDate = this.pdpBDate.DateString;
                permission.EndDate = this.cbxLMType.SelectedIndex == 0 ? this.pdpBDate.DateString : this.pdpEDate.DateString;
                permission.BeginTime = this.tpiBTime.Text;
                permission.EndTime = this.tpiETime.Text;
                if (Permission_Tbl.Update(permission))
                {
                    // The list is not reloaded. Resetting ItemsSource to null and back only makes
                    // the grid redraw the changed object.
                    this.dgrPermission.ItemsSource = null;
                    this.dgrPermission.ItemsSource = this.PermissionList;

                    this.EmptyFields();

                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorHandleCustomMessage(exc, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Asks for confirmation before deleting. Only after the database delete succeeds is the
        /// same object removed from the local list, so the grid matches without a reload.
        /// </summary>
        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (this.dgrPermission.SelectedItem != null)
            {
                var permission = this.dgrPermission.SelectedItem as Permission_Tbl;
                if (permission != null && new PersianMessageBox().Show("آیا مایل به حذف این مجوز هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                {
                    if (Permission_Tbl.Delete(permission.ID))
                    {
                        this.dgrPermission.ItemsSource = null;
                        this.PermissionList.Remove(permission);
                        this.dgrPermission.ItemsSource = this.PermissionList;
                        this.EmptyFields();

                        new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                    {
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
            }
            else
            {
                new PersianMessageBox().Show("لطفا مجوز مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);

            }
        }

        /// <summary>
        /// Copies the selected row into the inputs. The type boxes are set by display text, so
        /// TypeName and LMTypeName must match an item's text for a selection to follow. Setting
        /// cbxLMType this way also runs its handler, which shows or hides the time pickers to
        /// match.
        /// </summary>
        private void DgrPermission_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.dgrPermission.SelectedItem != null)
            {
                var permission = this.dgrPermission.SelectedItem as Permission_Tbl;
                if (permission != null)
                {
                    this.cbxSelPersonnel.SelectedItem = permission.Personnel;
                    this.cbxType.Text = permission.TypeName;
                    this.cbxLMType.Text = permission.LMTypeName;
                    this.pdpBDate.DateString = permission.BeginDate;
                    this.pdpEDate.DateString = permission.EndDate;
                    this.tpiBTime.Text = permission.BeginTime;
                    this.tpiETime.Text = permission.EndTime;
                }
            }
        }


        /// <summary>
        /// Clears the inputs so the next Register creates a new record and does not reuse the
        /// values shown.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            this.EmptyFields();
        }

        /// <summary>
        /// With text present, keeps only rows whose personnel name, type name or LMType name
        /// contains it. The match is case-sensitive because it uses String.Contains. Empty text
        /// removes the filter.
        /// </summary>
        private void TbxPermission_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbxPermission.Text))
                this.dgrPermission.Items.Filter += r => (r as Permission_Tbl).PersonnelName.Contains(tbxPermission.Text) || (r as Permission_Tbl).TypeName.Contains(tbxPermission.Text) || (r as Permission_Tbl).LMTypeName.Contains(tbxPermission.Text);
            else
                dgrPermission.Items.Filter = null;
        }

        /// <summary>
        /// Clearing the text raises TextChanged, which removes the grid filter.
        /// </summary>
        private void BtnRemFilter_Click(object sender, RoutedEventArgs e)
        {
            this.tbxPermission.Text = "";
        }

        #endregion

        private void CbxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 2 is the third type item (Tag 2, overtime). It may only be hourly, so hourly is forced
            // and the daily choice is hidden. Any other type makes daily selectable again.
            if (this.cbxType.SelectedIndex == 2)
            {
                this.cbxLMType.SelectedIndex = 0;
                this.cbiDaily.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
                this.cbiDaily.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Index 0 shows the begin and end time inputs. Any other choice, including -1 during a
        /// reset, hides them. Their text is then set to "00:00" when empty, so the required-field
        /// check in Register and Edit still passes for entries without times.
        /// </summary>
        private void CbxLMType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbxLMType.SelectedIndex == 0)
            {
                this.tbkETime.Visibility = System.Windows.Visibility.Visible;
                this.tbkBTime.Visibility = System.Windows.Visibility.Visible;
                this.tpiETime.Visibility = System.Windows.Visibility.Visible;
                this.tpiBTime.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.tbkETime.Visibility = System.Windows.Visibility.Collapsed;
                this.tbkBTime.Visibility = System.Windows.Visibility.Collapsed;
                this.tpiETime.Visibility = System.Windows.Visibility.Collapsed;
                this.tpiBTime.Visibility = System.Windows.Visibility.Collapsed;
                if (string.IsNullOrEmpty(this.tpiBTime.Text))
                    this.tpiBTime.Text = "00:00";
                if (string.IsNullOrEmpty(this.tpiETime.Text))
                    this.tpiETime.Text = "00:00";
            }
        }

        /// <summary>
        /// Fills an empty end date with the begin date, so a one-day entry needs only one pick and
        /// passes the end-before-begin check. An end date that is already set is left unchanged.
        /// </summary>
        private void PdpBDate_SelectedDateChange(object sender, SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.pdpEDate.DateString))
                this.pdpEDate.DateString = this.pdpBDate.DateString;
        }
    }
}
