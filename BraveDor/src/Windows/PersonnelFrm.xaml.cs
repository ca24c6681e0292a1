/*
 * Keeps personnel records in a window where a grid and a search combo share one list from
 * Personnel_Tbl, and a form of text boxes, combo boxes and date pickers shows one record at a
 * time. Selecting a grid row copies that record into the form. Register, edit and delete each
 * check the form, call Personnel_Tbl, rebind the grid and clear the form with EmptyFields. The
 * DgrSelChange flag marks when the form is being filled from a row rather than by the user. Some
 * combo choices lock or preset other fields: gender gates military state, and marriage state gates
 * the marriage date.
 */
using BraveDor.Model;
using BelroroUtils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for PersonnelFrm.xaml
    /// </summary>
    public partial class PersonnelFrm : Sources.BelroroWindow
    {
        /// <summary>
        /// True while DgrPersonnel_SelectionChanged copies a record into the form, so
        /// CbxWorkingConditions_SelectionChanged can tell that copy apart from a user's choice and
        /// skip its warning.
        /// </summary>
        private bool DgrSelChange;
        /// <summary>
        /// Bound to both the grid and the search combo and searched by the duplicate-code checks.
        /// Register replaces it with a fresh load, edit changes its items in place and delete
        /// removes from it.
        /// </summary>
        private System.Collections.Generic.List<Personnel_Tbl> PersonnelList;

        public PersonnelFrm()
        {
            InitializeComponent();

            // Loading is queued on the dispatcher at Background priority, so the constructor
            // returns before the lists are fetched; until that work runs, PersonnelList is still
            // null.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate ()
            {
                try
                {
                    PersonnelList = Personnel_Tbl.SelectAll();
                    dgrPersonnel.ItemsSource = PersonnelList;
                    cbxPersonnel.ItemsSource = PersonnelList;

                    // Work calendars fill a separate combo whose SelectedValue is read and written
                    // as an int WorkCalendarID by the handlers below.
                    cbxWorkCalendar.ItemsSource = WorkCalendar_Tbl.SelectAll();
                }
                catch (Exception ex) { ErrorHandler.ErrorHandle(ex, true); }
            }));
        }

        #region Menu

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// Resets the form for a new entry. Each combo gets SelectedIndex -1 as well as empty Text,
        /// because clearing the text alone need not drop the selection. When clearing gender
        /// changes its selection, CbxGender_SelectionChanged disables military state and selects
        /// its index 0; the later reset of cbxMilitaryState sets it back to -1, but it stays
        /// disabled until gender index 0 is picked again.
        /// </summary>
        private void EmptyFields()
        {
            tbxCode.Text = "";
            tbxName.Text = "";
            tbxFamily.Text = "";
            tbxFather.Text = "";
            tbxNCode.Text = "";
            cbxGender.Text = "";
            cbxEducation.Text = "";
            cbxMarriageState.Text = "";
            cbxMilitaryState.Text = "";
            cbxWorkingConditions.Text = "";

            cbxGender.SelectedIndex = -1;
            cbxEducation.SelectedIndex = -1;
            cbxMarriageState.SelectedIndex = -1;
            cbxMilitaryState.SelectedIndex = -1;
            cbxWorkingConditions.SelectedIndex = -1;
            cbxWorkCalendar.SelectedIndex = -1;
            // Empty date strings match what register and edit save when a picker gives null.
            pdpBirthday.DateString = "";
            pdpMarriageDate.DateString = "";
        }

        #endregion

        #region Click

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            // Only code, name and family are required; any other field left blank is saved as an
            // empty string, as true for working conditions or as -1 for the work calendar.
            if (string.IsNullOrEmpty(tbxCode.Text) || string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tbxFamily.Text))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            // Entry into tbxCode is limited to digits, but a value longer than int's range still
            // makes int.Parse throw here; that is reported as a failure, as on edit.
            int Code;
            try { Code = int.Parse(tbxCode.Text); }
            catch (Exception ex) { ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود."); return; }
            // The duplicate check runs only against the loaded list, here and on edit.
            if (PersonnelList.Where(r => r.PersonnelCode == Code).FirstOrDefault() != null)
            {
                new PersianMessageBox().Show("شناسه کاربری وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            // Registering is refused once the grid's row count reaches the PersonalCount limit in
            // App.ActiveResult; with a limit of 50 and 50 rows, the warning appears and nothing is
            // inserted.
            if (dgrPersonnel.Items.Count >= App.ActiveResult.headerSerialResult.PersonalCount)
            {
                new PersianMessageBox().Show("تعداد پرسنل ثبت شده بیشتر از حد مجاز است."
                    + "\nبرای افزایش تعداد پرسنل با پشتیبانی تماس بگیرید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                // Gender, marriage state, military state and working conditions are saved from the
                // selected ComboBoxItem's Tag, not its display text, while Education saves
                // whatever text is in its box. Working conditions parses its Tag with bool.Parse,
                // so a Tag other than a boolean string throws and is reported by the catch below.
                if (Personnel_Tbl.Insert(new Personnel_Tbl
                {
                    PersonnelCode = Code,
                    Name = tbxName.Text,
                    Family = tbxFamily.Text,
                    FatherName = tbxFather.Text,
                    NationalCode = tbxNCode.Text,
                    Gender = (cbxGender.SelectedItem == null ? "" : (cbxGender.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString()),
                    Education = cbxEducation.Text,
                    MarriageState = (cbxMarriageState.SelectedItem == null ? "" : (cbxMarriageState.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString()),
                    MilitaryState = (cbxMilitaryState.SelectedItem == null ? "" : (cbxMilitaryState.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString()),
                    WorkingConditions = cbxWorkingConditions.SelectedItem == null ? true : bool.Parse((cbxWorkingConditions.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString()),
                    Birthday = pdpBirthday.DateString == null ? "" : pdpBirthday.DateString,
                    MarriageDate = pdpMarriageDate.DateString == null ? "" : pdpMarriageDate.DateString,
                    WorkCalendarID = cbxWorkCalendar.SelectedValue == null ? -1 : (int)cbxWorkCalendar.SelectedValue
                }))
                {
                    // After a successful insert the list is loaded again, so the new record
                    // arrives with its stored ID, and the grid is unbound before the new list is
                    // attached.
                    dgrPersonnel.ItemsSource = null;
                    PersonnelList = Personnel_Tbl.SelectAll();
                    dgrPersonnel.ItemsSource = PersonnelList;
                    // The search box takes the same list, which edit then changes and delete shrinks.
                    cbxPersonnel.ItemsSource = PersonnelList;
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            catch (Exception ex) { ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود."); }
        }

        private void BtnEdi_Click(object sender, RoutedEventArgs e)
        {
            if (dgrPersonnel.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا شخص مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (string.IsNullOrEmpty(tbxCode.Text) || string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tbxFamily.Text))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                // Parsing sits inside the try, so a code too large for an int ends in the failure
                // message instead of escaping the handler.
                int Code = int.Parse(tbxCode.Text);
                Personnel_Tbl Pt = dgrPersonnel.SelectedItem as Personnel_Tbl;
                // The record's own ID is excluded, so keeping a person's existing code passes;
                // editing ID 7 to code 120 is refused only if a different ID already has 120.
                if (PersonnelList.Where(r => r.PersonnelCode == Code && r.ID != Pt.ID).FirstOrDefault() != null)
                {
                    new PersianMessageBox().Show("شناسه کاربری وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
                // The selected object itself is changed, so the grid and the search combo show the
                // new values without a reload.
                Pt.PersonnelCode = Code;
                Pt.Name = tbxName.Text;
                Pt.Family = tbxFamily.Text;
                Pt.FatherName = tbxFather.Text;
                Pt.NationalCode = tbxNCode.Text;
                Pt.Gender = (cbxGender.SelectedItem == null ? "" : (cbxGender.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString());
                Pt.Education = cbxEducation.Text;
                Pt.MarriageState = (cbxMarriageState.SelectedItem == null ? "" : (cbxMarriageState.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString());
                Pt.MilitaryState = (cbxMilitaryState.SelectedItem == null ? "" : (cbxMilitaryState.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString());
                Pt.WorkingConditions = cbxWorkingConditions.SelectedItem == null ? true : bool.Parse((cbxWorkingConditions.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString());
                Pt.Birthday = pdpBirthday.DateString == null ? "" : pdpBirthday.DateString;
                Pt.MarriageDate = pdpMarriageDate.DateString == null ? "" : pdpMarriageDate.DateString;
                Pt.WorkCalendarID = cbxWorkCalendar.SelectedValue == null ? -1 : (int)cbxWorkCalendar.SelectedValue;

                if (Personnel_Tbl.Update(Pt))
                {
                    // PersonnelList is a List<T>, which raises no change notifications, so the
                    // grid is unbound and rebound to redraw the edited values.
                    dgrPersonnel.ItemsSource = null;
                    dgrPersonnel.ItemsSource = PersonnelList;
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            catch (Exception ex) { ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود."); }
        }

        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (dgrPersonnel.SelectedItem != null)
            {
                Personnel_Tbl Pt = dgrPersonnel.SelectedItem as Personnel_Tbl;
                // If the selected row is not a Personnel_Tbl, nothing happens and no message is
                // shown.
                if (Pt != null)
                    if (new PersianMessageBox().Show("آیا مایل به حذف  " + Pt.SearchName + "  هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                    {
                        if (Personnel_Tbl.Delete(Pt.ID))
                        {
                            dgrPersonnel.ItemsSource = null;
                            // The deleted object is taken out of the shared list instead of
                            // reloading everything.
                            PersonnelList.Remove(Pt);
                            dgrPersonnel.ItemsSource = PersonnelList;
                            EmptyFields();
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        }
                        else
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
            }
            else
                new PersianMessageBox().Show("لطفا شخص مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
        }

        /// <summary>
        /// Combo boxes are set by their display text (GenderName, MarriageStateName and the like)
        /// so the matching item gets selected, while the work calendar is set by its ID value.
        /// Setting them fires the combo handlers, which may lock military state or fill the
        /// marriage date with today's date. The date pickers are assigned last, so the record's
        /// stored marriage date replaces any date the marriage-state handler wrote.
        /// </summary>
        private void DgrPersonnel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dgrPersonnel.SelectedItem != null)
            {
                // The flag is raised before any field is assigned, because the working-conditions
                // handler fires while its text is set.
                DgrSelChange = true;
                Personnel_Tbl Pt = dgrPersonnel.SelectedItem as Personnel_Tbl;
                if (Pt != null)
                {
                    tbxCode.Text = Pt.PersonnelCode.ToString();
                    tbxName.Text = Pt.Name;
                    tbxFamily.Text = Pt.Family;
                    tbxFather.Text = Pt.FatherName;
                    tbxNCode.Text = Pt.NationalCode;
                    cbxGender.Text = Pt.GenderName;
                    cbxEducation.Text = Pt.Education;
                    cbxMarriageState.Text = Pt.MarriageStateName;
                    cbxMilitaryState.Text = Pt.MilitaryStateName;
                    cbxWorkingConditions.Text = Pt.WorkingConditionsState;
                    cbxWorkCalendar.SelectedValue = Pt.WorkCalendarID;
                    pdpBirthday.DateString = Pt.Birthday;
                    pdpMarriageDate.DateString = Pt.MarriageDate;

                    DgrSelChange = false;
                }
            }
        }

        /// <summary>
        /// Clearing the form also drops the values copied from the last grid row, though the grid
        /// selection itself stays.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e) { EmptyFields(); }

        /// <summary>
        /// Only the text is cleared; the grid filter is removed when CbxPersonnel_SelectionChanged
        /// runs with empty text.
        /// </summary>
        private void BtnRemFilter_Click(object sender, RoutedEventArgs e) { cbxPersonnel.Text = ""; }

        private void CbxPersonnel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A row stays visible when its SearchName contains the combo text; string.Contains
            // compares ordinally, so case must match, and the lambda reads cbxPersonnel.Text each
            // time the filter is evaluated.
            if (!string.IsNullOrEmpty(cbxPersonnel.Text))
                dgrPersonnel.Items.Filter += r => (r as Personnel_Tbl).SearchName.Contains(cbxPersonnel.Text);
            else
                dgrPersonnel.Items.Filter = null;
        }

        /// <summary>
        /// Military state is editable only for gender index 0; any other index, including -1 with
        /// nothing selected, disables it and selects its index 0.
        /// </summary>
        private void CbxGender_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbxGender.SelectedIndex == 0)
                cbxMilitaryState.IsEnabled = true;
            else
            {
                cbxMilitaryState.IsEnabled = false;
                cbxMilitaryState.SelectedIndex = 0;
            }
        }

        private void CbxMarriageState_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Indexes 0 and 2 are single and divorced. For these, the marriage date is locked and
            // filled with today's Shamsi date, so a date is still saved even though it does not
            // apply.
            if (cbxMarriageState.SelectedIndex == 0 || cbxMarriageState.SelectedIndex == 2)
            {
                pdpMarriageDate.IsEnabled = false;
                // PersianDate.MiladyToShamsi converts the current Gregorian DateTime into the
                // Shamsi string form the picker's DateString takes.
                pdpMarriageDate.DateString = PersianDate.MiladyToShamsi(DateTime.Now);
            }
            else
                pdpMarriageDate.IsEnabled = true;
        }

        private void CbxWorkingConditions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The note about inactive staff appears only when the user picks index 1; while
            // DgrSelChange is set, the change comes from loading a grid row and no message is
            // shown.
            if (!DgrSelChange && cbxWorkingConditions.SelectedIndex == 1)
                new PersianMessageBox().Show("توجه : افرادی که وضعیت کاری آنها غیرفعال می باشد، در لیست محاسبات روزانه و ماهانه نمایش داده نمی شوند.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
        }

        #endregion
    }
}
