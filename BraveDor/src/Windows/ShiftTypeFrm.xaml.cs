/*
 * A WPF window for listing, adding, editing and deleting shift types. It loads every ShiftType_Tbl
 * row into ShiftTypeList, which is the data grid's ItemsSource. Register, Edit and Delete all
 * follow the same path: validate the form, call the matching ShiftType_Tbl static method, then
 * refresh the grid. Selecting a row copies its values into the form. The rest-time check box
 * switches the form between two entry/exit pairs and a single pair with a rest-time box, but the
 * switch only happens after Window_Loaded sets the load flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;

namespace BraveDor.Windows
{
    public partial class ShiftTypeFrm : BelroroWindow
    {
        /// <summary>
        /// Stays false until Window_Loaded runs, so ChxRestTime_Checked and ChxRestTime_Unchecked
        /// ignore any check-box events raised while InitializeComponent is still building the
        /// window.
        /// </summary>
        private bool load;
        /// <summary>
        /// The grid's ItemsSource. Duplicate-name checks run against this in-memory list, and the
        /// grid's selected item is an element of it. It is null until the deferred load in the
        /// constructor has run.
        /// </summary>
        private List<ShiftType_Tbl> ShiftTypeList;

        public ShiftTypeFrm()
        {
            InitializeComponent();
            // At Background priority the query is queued behind higher-priority dispatcher work
            // such as layout and rendering, so the window can appear before SelectAll runs.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    ShiftTypeList = ShiftType_Tbl.SelectAll();
                    dgrShiftType.ItemsSource = ShiftTypeList;
                }
                catch (Exception ex)
                {
                    // A failed load leaves ShiftTypeList null and the grid empty.
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }));
        }

        #region Emty Methods

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// Resets the name and the six time pickers and re-checks the rest-time box. chxHoliday is
        /// not touched. tbxRestTime becomes "0" only when this raises Checked, which happens only
        /// if the box was unchecked.
        /// </summary>
        private void EmptyFields()
        {
            tbxName.Text = "";
            tpkFEnter.Text = "";
            tpkSEnter.Text = "";
            tpkFExit.Text = "";
            tpkSExit.Text = "";
            tpkETime.Text = "";
            tpkBTime.Text = "";
            chxRestTime.IsChecked = true;
        }

        #endregion

        #region General Events

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            // In the two-pair layout, first exit and second enter are also required. In the
            // single-pair layout they are hidden and may stay empty.
            if (chxRestTime.IsChecked == true)
            {
                if (string.IsNullOrEmpty(tpkSEnter.Text) || string.IsNullOrEmpty(tpkFExit.Text))
                {
                    new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }

            if (string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tpkFEnter.Text) || string.IsNullOrEmpty(tpkSExit.Text) || string.IsNullOrEmpty(tpkETime.Text) || string.IsNullOrEmpty(tpkBTime.Text))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (chxRestTime.IsChecked == true)
            {
                // With both pairs, the times must not decrease in this order: before-overtime,
                // first enter, first exit, second enter, second exit, overtime end. For example,
                // 07:00, 08:00, 12:00, 13:00, 16:00, 18:00 passes, but a first exit of 12:00 with
                // a second enter of 11:00 fails. Equal neighbours pass because each comparison is
                // a strict greater-than.
                if (tpkBTime.Time > tpkFEnter.Time || tpkFEnter.Time > tpkFExit.Time || tpkFExit.Time > tpkSEnter.Time || tpkSEnter.Time > tpkSExit.Time || tpkSExit.Time > tpkETime.Time)
                {
                    new PersianMessageBox().Show("ترتیب زمانی ورود و خروج ها نادرست می باشد.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }
            else
            {
                // With one pair, only before-overtime ≤ enter ≤ exit ≤ overtime end is checked,
                // because the middle two pickers are hidden.
                if (tpkBTime.Time > tpkFEnter.Time || tpkFEnter.Time > tpkSExit.Time || tpkSExit.Time > tpkETime.Time)
                {
                    new PersianMessageBox().Show("ترتیب زمانی ورود و خروج ها نادرست می باشد.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }

            // Names are compared by exact, case-sensitive string equality against the loaded list,
            // not the database.
            if (ShiftTypeList.Where(r => r.SName == tbxName.Text).FirstOrDefault() != null)
            {
                new PersianMessageBox().Show("عنوان وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                ShiftType_Tbl vShiftType = new ShiftType_Tbl();
                vShiftType.SName = tbxName.Text;
                // After the checks above, only FirstExit and SecondEnter can still be empty, and
                // only in the single-pair layout. They are stored as "00:00".
                vShiftType.FirstEnter = string.IsNullOrEmpty(tpkFEnter.Text) ? "00:00" : tpkFEnter.Text;
                vShiftType.FirstExit = string.IsNullOrEmpty(tpkFExit.Text) ? "00:00" : tpkFExit.Text;
                vShiftType.SecondEnter = string.IsNullOrEmpty(tpkSEnter.Text) ? "00:00" : tpkSEnter.Text;
                vShiftType.SecondExit = string.IsNullOrEmpty(tpkSExit.Text) ? "00:00" : tpkSExit.Text;
                vShiftType.AfterOvertimeEndTime = string.IsNullOrEmpty(tpkETime.Text) ? "00:00" : tpkETime.Text;
                vShiftType.BeforOvertimeBeginTime = string.IsNullOrEmpty(tpkBTime.Text) ? "00:00" : tpkBTime.Text;
                // RestTime is stored whatever the layout. In the two-pair layout
                // ChxRestTime_Checked has normally set the box to "0".
                vShiftType.RestTime = tbxRestTime.Number;
                // The stored flag is the inverse of the check box: checked (two pairs) saves
                // IsRestTime false, and unchecked (single pair plus rest-time minutes) saves true.
                // DgrShiftType_SelectionChanged inverts it back.
                vShiftType.IsRestTime = chxRestTime.IsChecked == true ? false : true;
                vShiftType.IsHoliday = chxHoliday.IsChecked == true ? true : false;

                if (ShiftType_Tbl.Insert(vShiftType))
                {
                    // The grid is cleared and the list reloaded from the database, so the new row
                    // appears with whatever ID Insert gave it.
                    dgrShiftType.ItemsSource = null;
                    ShiftTypeList = ShiftType_Tbl.SelectAll();
                    dgrShiftType.ItemsSource = ShiftTypeList;
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void BtnEdi_Click(object sender, RoutedEventArgs e)
        {
            ShiftType_Tbl vShiftType = dgrShiftType.SelectedItem as ShiftType_Tbl;
            // The check below requires a row to be selected. With no selection, vShiftType would
            // be null when the fields are copied into it.
            if (dgrShiftType.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا شیفت مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (chxRestTime.IsChecked == true)
            {
                if (string.IsNullOrEmpty(tpkSEnter.Text) || string.IsNullOrEmpty(tpkFExit.Text))
                {
                    new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }

            if (string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tpkFEnter.Text) || string.IsNullOrEmpty(tpkSExit.Text) || string.IsNullOrEmpty(tpkETime.Text) || string.IsNullOrEmpty(tpkBTime.Text))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (chxRestTime.IsChecked == true)
            {
                if (tpkBTime.Time > tpkFEnter.Time || tpkFEnter.Time > tpkFExit.Time || tpkFExit.Time > tpkSEnter.Time || tpkSEnter.Time > tpkSExit.Time || tpkSExit.Time > tpkETime.Time)
                {
                    new PersianMessageBox().Show("ترتیب زمانی ورود و خروج ها نادرست می باشد.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }
            else
            {
                if (tpkBTime.Time > tpkFEnter.Time || tpkFEnter.Time > tpkSExit.Time || tpkSExit.Time > tpkETime.Time)
                {
                    new PersianMessageBox().Show("ترتیب زمانی ورود و خروج ها نادرست می باشد.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }

            // The duplicate check is skipped when the name is unchanged, because otherwise the row
            // would match itself.
            if (tbxName.Text != vShiftType.SName)
            {
                if (ShiftTypeList.Where(r => r.SName == tbxName.Text).FirstOrDefault() != null)
                {
                    new PersianMessageBox().Show("عنوان وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }

            try
            {
                // vShiftType is the selected element of ShiftTypeList itself, so these assignments
                // change the list entry directly. That is why the success branch rebinds the same
                // list without reloading it.
                vShiftType.SName = tbxName.Text;
                vShiftType.FirstEnter = string.IsNullOrEmpty(tpkFEnter.Text) ? "00:00" : tpkFEnter.Text;
                vShiftType.FirstExit = string.IsNullOrEmpty(tpkFExit.Text) ? "00:00" : tpkFExit.Text;
                vShiftType.SecondEnter = string.IsNullOrEmpty(tpkSEnter.Text) ? "00:00" : tpkSEnter.Text;
                vShiftType.SecondExit = string.IsNullOrEmpty(tpkSExit.Text) ? "00:00" : tpkSExit.Text;
                vShiftType.AfterOvertimeEndTime = string.IsNullOrEmpty(tpkETime.Text) ? "00:00" : tpkETime.Text;
                vShiftType.BeforOvertimeBeginTime = string.IsNullOrEmpty(tpkBTime.Text) ? "00:00" : tpkBTime.Text;
                vShiftType.RestTime = tbxRestTime.Number;
                vShiftType.IsRestTime = chxRestTime.IsChecked == true ? false : true;
                vShiftType.IsHoliday = chxHoliday.IsChecked == true ? true : false;

                if (ShiftType_Tbl.Update(vShiftType))
                {
                    // List<T> raises no change notifications, so the grid only shows the edited
                    // values after ItemsSource is set to null and back.
                    dgrShiftType.ItemsSource = null;
                    dgrShiftType.ItemsSource = ShiftTypeList;
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Deletion needs a selected row and a Yes answer to the confirmation. On success, the row
        /// is removed from the local list rather than reloaded from the database.
        /// </summary>
        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (dgrShiftType.SelectedItem != null)
            {
                ShiftType_Tbl vShiftType = dgrShiftType.SelectedItem as ShiftType_Tbl;
                if (vShiftType != null)
                {
                    if (new PersianMessageBox().Show("آیا مایل به حذف شیفت  " + vShiftType.SName + "  هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                    {
                        // Deletion is by ID only. The object in the grid is then removed from
                        // ShiftTypeList by reference.
                        if (ShiftType_Tbl.Delete(vShiftType.ID))
                        {
                            dgrShiftType.ItemsSource = null;
                            ShiftTypeList.Remove(vShiftType);
                            dgrShiftType.ItemsSource = ShiftTypeList;
                            EmptyFields();
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        }
                        else
                        {
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                    }
                }
            }
            else
            {
                new PersianMessageBox().Show("لطفا شیفت مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
            }
        }

        /// <summary>
        /// Fires after every selection change, including those caused by rebinding ItemsSource. It
        /// does nothing when the selection is cleared, so the form keeps its values.
        /// </summary>
        private void DgrShiftType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dgrShiftType.SelectedItem != null)
            {
                ShiftType_Tbl vShiftType = dgrShiftType.SelectedItem as ShiftType_Tbl;
                if (vShiftType != null)
                {
                    tbxName.Text = vShiftType.SName;
                    tpkFEnter.Text = vShiftType.FirstEnter;
                    tpkFExit.Text = vShiftType.FirstExit;
                    tpkSEnter.Text = vShiftType.SecondEnter;
                    tpkSExit.Text = vShiftType.SecondExit;
                    tpkETime.Text = vShiftType.AfterOvertimeEndTime;
                    tpkBTime.Text = vShiftType.BeforOvertimeBeginTime;
                    // Setting the check box may raise Checked or Unchecked, and the Checked
                    // handler overwrites tbxRestTime with "0". The stored RestTime is therefore
                    // written after this line so that it wins.
                    chxRestTime.IsChecked = !vShiftType.IsRestTime;
                    chxHoliday.IsChecked = vShiftType.IsHoliday;
                    tbxRestTime.Text = vShiftType.RestTime.ToString();
                }
            }
        }

        /// <summary>
        /// Only clears the form. The grid selection stays, so Register, not Edit, is the button for
        /// saving a new row.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            EmptyFields();
        }

        /// <summary>
        /// Shows the two-pair layout: both inner pickers and their labels are visible, the
        /// rest-time label and box are hidden, and grid rows 4, 5 and 10 get a star height while
        /// rows 8, 12 and 13 collapse to zero.
        /// </summary>
        private void ChxRestTime_Checked(object sender, RoutedEventArgs e)
        {
            if (load)
            {
                // Resets the rest time so that a value typed in the single-pair layout is not
                // saved with a two-pair shift.
                tbxRestTime.Text = "0";
                tbkFEnter.Text = "ورود اول :";
                tbkSExit.Text = "خروج دوم :";
                tpkFExit.Visibility = Visibility.Visible;
                tpkSEnter.Visibility = Visibility.Visible;
                tbkFExit.Visibility = Visibility.Visible;
                tbkSEnter.Visibility = Visibility.Visible;
                tbkRest.Visibility = System.Windows.Visibility.Hidden;
                tbxRestTime.Visibility = System.Windows.Visibility.Hidden;
                row4.Height = new GridLength(1, GridUnitType.Star);
                row5.Height = new GridLength(1, GridUnitType.Star);
                row8.Height = new GridLength(0, GridUnitType.Star);
                row10.Height = new GridLength(1, GridUnitType.Star);
                row12.Height = new GridLength(0, GridUnitType.Star);
                row13.Height = new GridLength(0, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The mirror of ChxRestTime_Checked: it hides the first exit and second enter pickers,
        /// relabels the outer pickers as a single pair, shows the rest-time box, and swaps which
        /// grid rows get height. The rest-time text is left as it was.
        /// </summary>
        private void ChxRestTime_Unchecked(object sender, RoutedEventArgs e)
        {
            if (load)
            {
                tbkFEnter.Text = "ورود :";
                tbkSExit.Text = "خروج :";
                tpkFExit.Visibility = Visibility.Hidden;
                tpkSEnter.Visibility = Visibility.Hidden;
                tbkFExit.Visibility = Visibility.Hidden;
                tbkSEnter.Visibility = Visibility.Hidden;
                tbkRest.Visibility = System.Windows.Visibility.Visible;
                tbxRestTime.Visibility = System.Windows.Visibility.Visible;
                row4.Height = new GridLength(0, GridUnitType.Star);
                row5.Height = new GridLength(0, GridUnitType.Star);
                row8.Height = new GridLength(1, GridUnitType.Star);
                row10.Height = new GridLength(0, GridUnitType.Star);
                row12.Height = new GridLength(1, GridUnitType.Star);
                row13.Height = new GridLength(1, GridUnitType.Star);
            }
        }

        #endregion

        /// <summary>
        /// Once the tree is built, the load flag is set and the two-pair layout is applied
        /// directly, without checking whether chxRestTime is checked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            load = true;
            ChxRestTime_Checked(null, null);
        }
    }
}
