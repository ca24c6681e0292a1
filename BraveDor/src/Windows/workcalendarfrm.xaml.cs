/*
 * Maintains weekly work calendars in a window: each calendar has a name and seven detail rows, one
 * per day number 0 to 6, and each row points to a shift type. The constructor loads the shift
 * types into seven day combo boxes and the calendars into a grid, and selecting a grid row fills
 * the name box and the combo boxes from that calendar's stored details. Registering inserts a
 * calendar row through RegisterCalendar and then its seven details through RegisterShifts. Editing
 * updates the selected row and reuses RegisterShifts. The two list fields are the in-memory copies
 * that the grid shows and that the duplicate-name checks read.
 */
using BraveDor.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using BraveDor.Sources;
using BelroroUtils;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for workcalendarfrm.xaml
    /// </summary>
    public partial class WorkCalendarFrm : BelroroWindow
    {
        /// <summary>
        /// Shift types loaded once at startup; the same list instance backs all seven day combo
        /// boxes, so their SelectedItem values are elements of it.
        /// </summary>
        private List<ShiftType_Tbl> ShiftTypeList;
        /// <summary>
        /// Calendars shown in the grid and searched for duplicate names. It is replaced after an
        /// insert, edited in place on delete, and stays null if the startup load throws.
        /// </summary>
        private List<WorkCalendar_Tbl> WorkCalendarList;

        public WorkCalendarFrm()
        {
            InitializeComponent();

            // Loading is queued at Background priority so it runs on the UI thread after the
            // window is built, and any exception there goes to ErrorHandler instead of escaping
            // the constructor.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {

                    ShiftTypeList = ShiftType_Tbl.SelectAll();
                    // Box cbxST1 stands for day number 0 and cbxST7 for day number 6, and every
                    // handler below keeps this offset by one.
                    cbxST1.ItemsSource = ShiftTypeList;
                    cbxST2.ItemsSource = ShiftTypeList;
                    cbxST3.ItemsSource = ShiftTypeList;
                    cbxST4.ItemsSource = ShiftTypeList;
                    cbxST5.ItemsSource = ShiftTypeList;
                    cbxST6.ItemsSource = ShiftTypeList;
                    cbxST7.ItemsSource = ShiftTypeList;
                    cbxST1.DisplayMemberPath = "SName";
                    cbxST2.DisplayMemberPath = "SName";
                    cbxST3.DisplayMemberPath = "SName";
                    cbxST4.DisplayMemberPath = "SName";
                    cbxST5.DisplayMemberPath = "SName";
                    cbxST6.DisplayMemberPath = "SName";
                    cbxST7.DisplayMemberPath = "SName";
                    // The detail type receives the loaded shift types through a static member
                    // before the selection handler fetches any detail rows.
                    WorkCalendarDetail_Tbl.ShiftTypeList = ShiftTypeList;
                    WorkCalendarList = WorkCalendar_Tbl.SelectAll();
                    dgrWorkCalendar.ItemsSource = WorkCalendarList;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }));

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window without saving, the same as the cancel button.
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Copies the selected calendar into the inputs: the name goes to the text box, and each
        /// day's stored shift name goes to that day's combo box. For example, the detail with DayNo
        /// 3 fills cbxST4.
        /// </summary>
        private void DgrWorkCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgrWorkCalendar.SelectedItem != null)
            {
                WorkCalendar_Tbl item = dgrWorkCalendar.SelectedItem as WorkCalendar_Tbl;
                if (item != null)
                {
                    tbxName.Text = item.CName;
                    List<WorkCalendarDetail_Tbl> wCalendarDetails = WorkCalendarDetail_Tbl.SelectByWorkCalendarID(item.ID);
                    if (wCalendarDetails != null && wCalendarDetails.Count > 0)
                    {
                        // FirstOrDefault keeps the first row if a day number appears more than
                        // once, and gives null for a day with no row, which the lines below turn
                        // into empty text.
                        WorkCalendarDetail_Tbl day0 = wCalendarDetails.Where(r => r.DayNo == 0).FirstOrDefault();
                        WorkCalendarDetail_Tbl day1 = wCalendarDetails.Where(r => r.DayNo == 1).FirstOrDefault();
                        WorkCalendarDetail_Tbl day2 = wCalendarDetails.Where(r => r.DayNo == 2).FirstOrDefault();
                        WorkCalendarDetail_Tbl day3 = wCalendarDetails.Where(r => r.DayNo == 3).FirstOrDefault();
                        WorkCalendarDetail_Tbl day4 = wCalendarDetails.Where(r => r.DayNo == 4).FirstOrDefault();
                        WorkCalendarDetail_Tbl day5 = wCalendarDetails.Where(r => r.DayNo == 5).FirstOrDefault();
                        WorkCalendarDetail_Tbl day6 = wCalendarDetails.Where(r => r.DayNo == 6).FirstOrDefault();
                        cbxST1.Text = day0 != null ? day0.ShiftTypeName : "";
                        cbxST2.Text = day1 != null ? day1.ShiftTypeName : "";
                        cbxST3.Text = day2 != null ? day2.ShiftTypeName : "";
                        cbxST4.Text = day3 != null ? day3.ShiftTypeName : "";
                        cbxST5.Text = day4 != null ? day4.ShiftTypeName : "";
                        cbxST6.Text = day5 != null ? day5.ShiftTypeName : "";
                        cbxST7.Text = day6 != null ? day6.ShiftTypeName : "";
                    }
                    else
                    {
                        // A calendar with no detail rows clears all seven boxes, so values from
                        // the previously selected calendar do not stay on screen.
                        cbxST1.Text = "";
                        cbxST2.Text = "";
                        cbxST3.Text = "";
                        cbxST4.Text = "";
                        cbxST5.Text = "";
                        cbxST6.Text = "";
                        cbxST7.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Validates the name and the seven day selections, inserts only the calendar header row
        /// and returns it as re-read from the database. Null means that validation failed, the
        /// insert reported false, or the insert threw.
        /// </summary>
        private WorkCalendar_Tbl RegisterCalendar()
        {
            if (string.IsNullOrEmpty(tbxName.Text))
            {
                new PersianMessageBox().Show("لطفا عنوان تقویم مورد نظر را تعیین نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return null;
            }
            else if (WorkCalendarList.Where(r => r.CName == tbxName.Text).FirstOrDefault() != null)
            {
                // Names must be unique across the loaded list. The == comparison is exact and case
                // sensitive, so "Shift A" and "shift a" both pass.
                new PersianMessageBox().Show("عنوان وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return null;
            }

            // All seven days need a chosen shift here because RegisterShifts reads the ID of every
            // box's SelectedItem without a null check.
            if (cbxST1.SelectedItem == null || cbxST2.SelectedItem == null || cbxST3.SelectedItem == null ||
                cbxST4.SelectedItem == null || cbxST5.SelectedItem == null || cbxST6.SelectedItem == null || cbxST7.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا شیفت تمام روزها را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return null;
            }

            try
            {
                if (WorkCalendar_Tbl.Insert(new WorkCalendar_Tbl()
                {
                    CName = tbxName.Text
                }))
                {
                    // The list is reloaded so the new row carries its database ID, and its last
                    // element is taken as the new calendar. RegisterShifts then uses that ID as
                    // the owner of the day rows.
                    WorkCalendarList = WorkCalendar_Tbl.SelectAll();
                    return WorkCalendarList.Last();
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // After the custom message is shown, control falls through to the final return
                // null.
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
            return null;
        }

        /// <summary>
        /// Writes the seven day rows for a calendar from the combo boxes. If the calendar already
        /// has rows, each day is updated when found and inserted when missing; otherwise seven new
        /// rows are inserted. Callers must first check that all seven boxes hold a selection.
        /// </summary>
        private bool RegisterShifts(WorkCalendar_Tbl item)
        {
            bool result = true;
            try
            {
                List<WorkCalendarDetail_Tbl> wCalendarDetails = WorkCalendarDetail_Tbl.SelectByWorkCalendarID(item.ID);
                if (wCalendarDetails != null && wCalendarDetails.Count > 0)
                {
                    WorkCalendarDetail_Tbl day0 = wCalendarDetails.Where(r => r.DayNo == 0).FirstOrDefault();
                    WorkCalendarDetail_Tbl day1 = wCalendarDetails.Where(r => r.DayNo == 1).FirstOrDefault();
                    WorkCalendarDetail_Tbl day2 = wCalendarDetails.Where(r => r.DayNo == 2).FirstOrDefault();
                    WorkCalendarDetail_Tbl day3 = wCalendarDetails.Where(r => r.DayNo == 3).FirstOrDefault();
                    WorkCalendarDetail_Tbl day4 = wCalendarDetails.Where(r => r.DayNo == 4).FirstOrDefault();
                    WorkCalendarDetail_Tbl day5 = wCalendarDetails.Where(r => r.DayNo == 5).FirstOrDefault();
                    WorkCalendarDetail_Tbl day6 = wCalendarDetails.Where(r => r.DayNo == 6).FirstOrDefault();

                    // In this branch a failed update or insert only clears result, and the
                    // remaining days are still written. For example, if day 2's update returns
                    // false, days 3 to 6 are still processed and the method returns false.
                    if (day0 != null)
                    {
                        day0.ShiftTypeID = (cbxST1.SelectedItem as ShiftType_Tbl).ID;
                        day0.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day0))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 0,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST1.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    // Same update-or-insert step for day number 1 from cbxST2. The blocks below
                    // repeat it through day number 6 from cbxST7.
                    if (day1 != null)
                    {
                        day1.ShiftTypeID = (cbxST2.SelectedItem as ShiftType_Tbl).ID;
                        day1.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day1))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 1,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST2.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    if (day2 != null)
                    {
                        day2.ShiftTypeID = (cbxST3.SelectedItem as ShiftType_Tbl).ID;
                        day2.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day2))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 2,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST3.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    if (day3 != null)
                    {
                        day3.ShiftTypeID = (cbxST4.SelectedItem as ShiftType_Tbl).ID;
                        day3.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day3))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 3,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST4.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    if (day4 != null)
                    {
                        day4.ShiftTypeID = (cbxST5.SelectedItem as ShiftType_Tbl).ID;
                        day4.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day4))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 4,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST5.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    if (day5 != null)
                    {
                        day5.ShiftTypeID = (cbxST6.SelectedItem as ShiftType_Tbl).ID;
                        day5.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day5))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 5,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST6.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;

                    if (day6 != null)
                    {
                        day6.ShiftTypeID = (cbxST7.SelectedItem as ShiftType_Tbl).ID;
                        day6.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Update(day6))
                            result = false;
                    }
                    else if (!WorkCalendarDetail_Tbl.Insert(new WorkCalendarDetail_Tbl()
                    {
                        DayNo = 6,
                        WorkCalendarID = item.ID,
                        ShiftTypeID = (cbxST7.SelectedItem as ShiftType_Tbl).ID
                    }))
                        result = false;
                }
                else
                {
                    // No rows exist yet, so seven blank rows are built. Index i becomes DayNo i in
                    // the loop below, so items[0] takes its shift from cbxST1.
                    WorkCalendarDetail_Tbl[] items = new WorkCalendarDetail_Tbl[]
                    {
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { },
                        new WorkCalendarDetail_Tbl() { }
                    };

                    items[0].ShiftTypeID = (cbxST1.SelectedItem as ShiftType_Tbl).ID;
                    items[1].ShiftTypeID = (cbxST2.SelectedItem as ShiftType_Tbl).ID;
                    items[2].ShiftTypeID = (cbxST3.SelectedItem as ShiftType_Tbl).ID;
                    items[3].ShiftTypeID = (cbxST4.SelectedItem as ShiftType_Tbl).ID;
                    items[4].ShiftTypeID = (cbxST5.SelectedItem as ShiftType_Tbl).ID;
                    items[5].ShiftTypeID = (cbxST6.SelectedItem as ShiftType_Tbl).ID;
                    items[6].ShiftTypeID = (cbxST7.SelectedItem as ShiftType_Tbl).ID;

                    // Unlike the branch above, the first failed insert stops the loop. If day 4
                    // fails, days 5 and 6 are skipped and the rows for days 0 to 3 remain saved.
                    for (int i = 0; i < 7; i++)
                    {
                        WorkCalendarDetail_Tbl wc = items[i];
                        wc.DayNo = i;
                        wc.WorkCalendarID = item.ID;
                        if (!WorkCalendarDetail_Tbl.Insert(wc))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
                result = false;
            }
            // An exception is reported through ErrorHandler, and false is returned.
            return result;
        }

        /// <summary>
        /// Clears the name and sets every day box to index -1, which clears its selection, so the
        /// validation checks require new choices before the next save.
        /// </summary>
        private void EmptyInputs()
        {
            tbxName.Text = "";
            cbxST1.SelectedIndex = -1;
            cbxST2.SelectedIndex = -1;
            cbxST3.SelectedIndex = -1;
            cbxST4.SelectedIndex = -1;
            cbxST5.SelectedIndex = -1;
            cbxST6.SelectedIndex = -1;
            cbxST7.SelectedIndex = -1;
        }

        /// <summary>
        /// Only clears the inputs; nothing is saved until the register or edit button is pressed.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            EmptyInputs();
        }

        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            // Registration is refused once the grid already holds as many calendars as the
            // WorkingGroupCount value. With a value of 3 and three rows shown, a fourth calendar
            // is blocked.
            if (dgrWorkCalendar.Items.Count >= App.ActiveResult.headerSerialResult.WorkingGroupCount)
            {
                new PersianMessageBox().Show("تعداد تقویم های کاری ثبت شده بیشتر از حد مجاز است." + "\n" + "برای افزایش تعداد تقویم های کاری با پشتیبانی تماس بگیرید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            // The calendar header is saved first. If RegisterShifts then returns false, the header
            // row is already inserted and stays in WorkCalendarList.
            WorkCalendar_Tbl wc = RegisterCalendar();
            if (wc != null)
            {
                if (RegisterShifts(wc))
                {
                    EmptyInputs();
                    // Setting ItemsSource to null and back makes the grid re-read the plain List,
                    // which raises no change notifications. WorkCalendarList here is the list
                    // reloaded inside RegisterCalendar.
                    dgrWorkCalendar.ItemsSource = null;
                    dgrWorkCalendar.ItemsSource = WorkCalendarList;
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }

        /// <summary>
        /// Renames the selected calendar and rewrites its seven day rows. Validation mirrors
        /// RegisterCalendar, except that the duplicate check lets a calendar keep its own name.
        /// </summary>
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (dgrWorkCalendar.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا تقویم مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            else if (string.IsNullOrEmpty(tbxName.Text))
            {
                new PersianMessageBox().Show("لطفا عنوان تقویم مورد نظر را تعیین نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (cbxST1.SelectedItem == null || cbxST2.SelectedItem == null || cbxST3.SelectedItem == null ||
                cbxST4.SelectedItem == null || cbxST5.SelectedItem == null || cbxST6.SelectedItem == null || cbxST7.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا شیفت تمام روزها را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            WorkCalendar_Tbl selectedItem = dgrWorkCalendar.SelectedItem as WorkCalendar_Tbl;

            // Example: when editing the calendar with ID 4, keeping its own name finds ID 4 and
            // passes, but typing a name held by ID 7 is refused.
            WorkCalendar_Tbl temp = WorkCalendarList.Where(r => r.CName == tbxName.Text).FirstOrDefault();
            if (temp != null)
            {
                if (temp.ID != selectedItem.ID)
                {
                    new PersianMessageBox().Show("عنوان وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                    return;
                }
            }
            try
            {
                // The new name is written onto the grid's own object, which is also an element of
                // WorkCalendarList, so rebinding the grid shows it without a reload.
                selectedItem.CName = tbxName.Text;
                if (WorkCalendar_Tbl.Update(selectedItem))
                {
                    // The grid is rebound before RegisterShifts runs, so the new name shows even
                    // if saving the days then fails.
                    dgrWorkCalendar.ItemsSource = null;
                    dgrWorkCalendar.ItemsSource = WorkCalendarList;
                    if (RegisterShifts(selectedItem))
                    {
                        EmptyInputs();
                        new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
                else
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            catch (Exception ex)
            {
                // An exception from the update or from the rebinding lands here. RegisterShifts
                // catches its own exceptions and reports them as false.
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Deletes the selected calendar after a Yes/No confirmation. On success it clears the
        /// inputs and removes the item from WorkCalendarList instead of reloading the list.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgrWorkCalendar.SelectedItem != null)
            {
                WorkCalendar_Tbl item = dgrWorkCalendar.SelectedItem as WorkCalendar_Tbl;
                if (item != null)
                {
                    if (new PersianMessageBox().Show("آیا مایل به حذف تقویم  " + item.CName + "  هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                    {
                        if (WorkCalendar_Tbl.Delete(item.ID))
                        {
                            EmptyInputs();
                            dgrWorkCalendar.ItemsSource = null;
                            // The selected grid item comes from WorkCalendarList itself, so Remove
                            // finds it there before the grid is rebound to the shortened list.
                            WorkCalendarList.Remove(item);
                            dgrWorkCalendar.ItemsSource = WorkCalendarList;
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        }
                        else
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
            }
            else
            {
                new PersianMessageBox().Show("لطفا شیفت مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
            }
        }
    }
}
