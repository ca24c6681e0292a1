/*
 * Lays out a list of work shifts as a vertical stack of day rows, one TimeBorder per calendar day,
 * and manages selecting, inserting, repeating and clearing those shifts. The shifts list is the
 * source of truth: AddShift, RepeatSelectedShift and CopyShifts change it and then call SetShifts,
 * which discards every row and rebuilds them. During that rebuild, a shift or acceptable margin
 * that crosses midnight is split into pieces on neighbouring rows. New rows are inserted at the
 * top of stpDays, so Children[0] is the latest day and the bottom row the earliest, an order that
 * UpdateDayCaptions and GetLastDate rely on. Apart from delete-all, the buttons and row menus only
 * record the insert position in InsertType and raise events such as InsertShift or DeleteShift;
 * the list itself changes only through the public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DorlaVia.Source;
using BelroroUtils;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for TimePattern.xaml
    /// </summary>
    public partial class TimePattern : UserControl
    {
        /// <summary>
        /// Set by AddDay and consumed by the next AddShift, which marks that shift AddedDay and
        /// then resets the flag.
        /// </summary>
        bool addednewday;
        bool EmptyFirstDay;
        int PreDays;
        /// <summary>
        /// Where the next AddShift puts its shift: 0 appends, 1 inserts after the first selected
        /// shift, 2 inserts before it. It is set by btnSelectShift_Click and the row
        /// InsertAfter/InsertBefore menus, and it keeps its value until one of them runs again.
        /// </summary>
        int InsertType;
        /// <summary>
        /// Date text stored by the public UpdateDayCaptions and parsed with DateTime.Parse on each
        /// refresh; null or empty skips dating entirely.
        /// </summary>
        string StartDate;
        /// <summary>
        /// Number of leading rows that hold only the acceptable margin reaching back before the
        /// first shift's day. UpdateDayCaptions starts dating this many days before StartDate. It
        /// holds the value SetShifts found for the first shift; the count given to
        /// UpdateDayCaptions is kept apart in PreDays.
        /// </summary>
        int PreDaysCount;
        /// <summary>
        /// Bounds of a day row, built in the constructor; the rebuilt times of pieces split across
        /// midnight are moved onto their date before being passed to AddTime.
        /// </summary>
        DateTime zero;
        DateTime twentyfour;
        /// <summary>
        /// Ordered shifts that SetShifts turns into rows; list order decides row order.
        /// </summary>
        List<Shift> shifts;

        /// <summary>
        /// The handlers below raise these with null args, except DoubleClick, which forwards the
        /// original sender and mouse args.
        /// </summary>
        public event RoutedEventHandler DoubleClick;
        public event RoutedEventHandler InsertDay;
        public event RoutedEventHandler RepeatShift;
        public event RoutedEventHandler InsertShift;
        public event RoutedEventHandler DeleteShift;
        public event RoutedEventHandler DeleteAllShift;

        /// <summary>
        /// These share names with the inherited UIElement mouse events but are separate events,
        /// raised only from the select-shift button hover handlers.
        /// </summary>
        public event RoutedEventHandler MouseEnter;
        public event RoutedEventHandler MouseLeave;

        public StackPanel Panel
        {
            // Its children are TimeBorder rows, with the latest day at index 0.
            get { return stpDays; }
        }

        /// <summary>
        /// Copied into each TimeBorder when AddTimeBorder creates it, so a change reaches existing
        /// rows only after SetShifts rebuilds them.
        /// </summary>
        public Visibility DisplayMenu { get;set; }

        public bool DisplayButtons
        {
            // The getter reads only btnAddDay; the setter switches the add, select and delete
            // buttons, the footer, the title and DisplayMenu together.
            get { return btnAddDay.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value)
                {
                    btnAddDay.Visibility = System.Windows.Visibility.Visible;
                    btnSelectShift.Visibility = System.Windows.Visibility.Visible;
                    btnDeleteShift.Visibility = System.Windows.Visibility.Visible;
                    griFooter.Visibility = System.Windows.Visibility.Visible;
                    borTitle.Visibility = System.Windows.Visibility.Visible;
                    DisplayMenu = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnAddDay.Visibility = System.Windows.Visibility.Collapsed;
                    btnSelectShift.Visibility = System.Windows.Visibility.Collapsed;
                    btnDeleteShift.Visibility = System.Windows.Visibility.Collapsed;
                    griFooter.Visibility = System.Windows.Visibility.Collapsed;
                    borTitle.Visibility = System.Windows.Visibility.Collapsed;
                    DisplayMenu = System.Windows.Visibility.Collapsed;
                }
            }
        } 

        /// <summary>
        /// Also copied into rows at creation. When it is false, Border_Select ignores clicks, but
        /// Border_RightClick still changes the selection.
        /// </summary>
        public bool CanSelect { get; set; } = true;
        /// <summary>
        /// Public field; RepeatSelectedShift replaces it with a new sorted list, so a reference to
        /// the old list held elsewhere no longer tracks the selection.
        /// </summary>
        public List<Shift> SelectedShift = new List<Shift>();
        public TimePattern()
        {
            InitializeComponent();
            shifts = new List<Shift>();
            // Parsing a time-only string yields that time on the current date, so zero is midnight
            // and twentyfour is one second before the next midnight.
            zero = DateTime.Parse("00:00");
            twentyfour = DateTime.Parse("23:59:59");

        }
        /// <summary>
        /// تعداد روز های موجود در ترکیب
        /// </summary>
        public int GetDayCount()
        {
            // Counts every row, including rows that hold only margin pieces and empty rows added
            // by AddDay.
            return stpDays.Children.Count;
        }
        public bool IsSelectedShift()
        {
            if (SelectedShift == null) return false;
            if (SelectedShift.Count == 0) return false;
            return true;
        }
        public List<Shift> GetShifts()
        {
            // Returns the live list, not a copy; changes made through it appear on screen only
            // after something calls SetShifts.
            return shifts;
        }
        /// <summary>
        /// افزودن واحد زمانی مجازی در همه سطرها/برای عادت کردن نرم افزار به ساختار برنامه نویسی
        /// زمانی که ساعت های وارد شده به همدیگر نچسبند یک سطر مجازی درج می شود
        /// </summary>
        public TimeBorder AddTimeBorder()
        {

            // Each row takes the current CanSelect and DisplayMenu values at creation.
            TimeBorder timeBorder = new TimeBorder()
            {
                Margin = new Thickness(0, 9, 0, 9),
                CanSelect = CanSelect,
                DisplayMenu = DisplayMenu
            };


            // Inserting at index 0 puts the new row on top, so Children[0] is the row SetShifts is
            // filling and Children[1] is the day before it.
            stpDays.Children.Insert(0, timeBorder);




            // Every row reports its shift events back here, so selection and highlighting can be
            // applied across all rows.
            timeBorder.Select += Border_Select;
            timeBorder.MouseIn += Border_MouseIn;
            timeBorder.MouseOut += Border_MouseOut;
            timeBorder.RightClick += Border_RightClick;

            timeBorder.Delete += Border_Delete;
            timeBorder.Repeat += Border_Repeat;
            timeBorder.InsertAfter += Border_InsertAfter;
            timeBorder.InsertBefore += Border_InsertBefore;



            return timeBorder;
        }
        /// <summary>
        /// رخداد کلیک بر روی منوی درج واحد زمانی قبل از انتخاب
        /// </summary>
        private void Border_InsertBefore(object sender, RoutedEventArgs e)
        {
            // Only records the position and raises InsertShift; the insertion happens later, when
            // AddShift reads InsertType.
            InsertType = 2;
            InsertShift?.Invoke(this, null);
        }
        /// <summary>
        /// رخداد کلیک بر روی منوی درج واحد زمانی بعد از انتخاب
        /// </summary>
        private void Border_InsertAfter(object sender, RoutedEventArgs e)
        {
            InsertType = 1;
            InsertShift?.Invoke(this, null);
        }
        /// <summary>
        /// رخداد کلیک بر روی منوی تکرار واحد زمانی
        /// </summary>
        private void Border_Repeat(object sender, RoutedEventArgs e)
        {
            RepeatShift?.Invoke(this, null);
        }
        /// <summary>
        /// رخداد کلیک بر روی منوی حذف واحد زمانی
        /// </summary>
        private void Border_Delete(object sender, RoutedEventArgs e)
        {
            DeleteShift?.Invoke(this, null);
        }
        /// <summary>
        /// رخداد کلیک راست بر روی یک واحد زمانی موجود در ترکیب
        /// </summary>
        private void Border_RightClick(object sender, RoutedEventArgs e)
        {
            // The sender is the Shift under the pointer, not the row.
            var source = sender as Shift;
            // Right-clicking a shift that is already selected leaves the selection intact, so the
            // menu that follows acts on every selected shift. Otherwise Ctrl adds the shift, and a
            // plain right-click replaces the selection with it.
            if (SelectedShift.IndexOf(source) < 0)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SelectedShift.Add(source);
                }
                else
                {
                    SelectedShift.Clear();
                    SelectedShift.Add(source);
                    // Clearing IsSelected on every other shift keeps the Shift flags in line with
                    // the one-item selection.
                    foreach (var item in shifts)
                    {
                        if (item != source)
                            item.IsSelected = false;
                    }
                }
                // Every row redraws selection for its own pieces, since one shift can be drawn on
                // several rows.
                foreach (var item in stpDays.Children)
                {
                    (item as TimeBorder).SelectBorder(SelectedShift);
                }
            }

        }
        /// <summary>
        /// رخداد کلیک بر روی یک واحد زمانی موجود در ترکیب
        /// </summary>
        private void Border_Select(object sender, RoutedEventArgs e)
        {
            // With CanSelect false the click is ignored, and neither the list nor the rows change.
            if (CanSelect)
            {
                var select = true;

                var source = sender as Shift;

                
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SelectedShift.Add(source);
                }
                else
                {
                    // A plain click on a shift that is already selected clears the whole
                    // selection, not just that shift; a plain click on any other shift makes it
                    // the only selection. Example: with {A, B} selected, a plain click on A leaves
                    // nothing selected.
                    var have = false;
                    foreach (var item in SelectedShift)
                    {
                        if (item == source)
                        {
                            have = true;
                            break;
                        }
                    }
                    if (have)
                    {
                        select = false;
                        SelectedShift.Clear();
                        foreach (var item in stpDays.Children)
                        {
                            (item as TimeBorder).DeselectBorder();
                        }
                    }
                    else
                    {
                        SelectedShift.Clear();
                        SelectedShift.Add(source);
                        foreach (var item in shifts)
                        {
                            if (item != source)
                                item.IsSelected = false;
                        }
                    }
                }
                
                // select is false only after the clear above, where every row was already
                // deselected.
                if (select)
                {
                    foreach (var item in stpDays.Children)
                    {
                        (item as TimeBorder).SelectBorder(SelectedShift);

                    }
                }
            }
        }
        /// <summary>
        /// رخداد خروج نشانگر ماوس از یک واحد زمانی موجود در ترکیب
        /// </summary>
        private void Border_MouseOut(object sender, RoutedEventArgs e)
        {
            // Un-highlights the shift on every row, matching Border_MouseIn.
            foreach (var item in stpDays.Children)
            {
                (item as TimeBorder).HighlightBorder(sender as Shift, false);

            }
        }
        /// <summary>
        /// رخداد ورود نشانگر ماوس  بر روی یک واحد زمانی موجود در ترکیب
        /// </summary>
        private void Border_MouseIn(object sender, RoutedEventArgs e)
        {
            // Every row is told about the hovered shift, because a shift crossing midnight is
            // drawn on several rows and all of its pieces highlight together.
            foreach (var item in stpDays.Children)
            {
                (item as TimeBorder).HighlightBorder(sender as Shift, true);

            }
        }
        /// <summary>
        /// افزودن واحد زمانی
        /// </summary>
        public void AddShift(int ID, string Name, string StartTime, int WorkLength, int PreLength, int NextLenth, bool IsHoliday, object Tag)
        {

            Shift shift = new Shift(ID, Name, StartTime, WorkLength, PreLength, NextLenth, IsHoliday, Tag, false, false);
            // Example with list [A, B, C] and B selected: InsertType 1 inserts at index 2, giving
            // [A, B, X, C]; InsertType 2 inserts at index 1, giving [A, X, B, C]. SelectedShift[0]
            // is the first shift selected, which may not be the earliest in the list.
            if (InsertType == 0)
                shifts.Add(shift);
            else if (InsertType == 1)
            {
                // With nothing selected, the new shift is built but not put in the list, yet the
                // rows are still rebuilt.
                if (SelectedShift.Count > 0)
                {
                    shift.AddedDay = true;
                    int index = shifts.IndexOf(SelectedShift[0]) + 1;
                    shifts.Insert(index, shift);
                }
            }
            else if (InsertType == 2)
            {
                if (SelectedShift.Count > 0)
                {
                    shift.AddedDay = true;
                    int index = shifts.IndexOf(SelectedShift[0]);
                    shifts.Insert(index, shift);
                }
            }

            // Applied after the insert, so a day requested through AddDay sticks to this shift and
            // is recreated by every rebuild.
            if (addednewday)
            {
                shift.AddedDay = true;
                addednewday = false;
            }
            // Rebuilds all rows from the list, which also discards any row AddDay created
            // directly.
            SetShifts();
        }
        /// <summary>
        /// حذف همه سطرها
        /// </summary>
        public void ClearAllDays()
        {
            // Leaves SelectedShift and the footer labels as they are, unlike btnDeleteAll_Click.
            shifts.Clear();
            stpDays.Children.Clear();
        }
        public bool HasIntersection()
        {
            // Each row decides about overlaps within itself; this only reports whether any row
            // found one, and no rows gives false.
            foreach (var item in stpDays.Children)
            {
                if ((item as TimeBorder).HasIntersection)
                {
                    return true;
                }
            }
            return false;
        }
        public void AddTimePacket(string title)
        {
        }
        /// <summary>
        /// استقرار واحدهای زمانی در سطرها و نمایش روی نمایشگر
        /// </summary>
        private void SetShifts()
        {

            // Every call starts from no rows and resets the state recorded for the first shift.
            EmptyFirstDay = false;
            PreDaysCount = 0;
            stpDays.Children.Clear();
            // An empty list leaves no rows and also skips the footer update below, so the shift
            // count label keeps its old value.
            if (shifts == null || shifts.Count == 0) return;
            // lastID holds the previous shift's ID for the new-row test further down.
            int lastID = shifts[0].ID;
            foreach (var item in shifts)
            {
                // A shift flagged AddedDay first gets a fresh empty row on top.
                if (item.AddedDay)
                {
                    AddTimeBorder();
                }

                #region variable

                int nextday = 0;
                int nextacceptday = 0;
                int preday = 0;

                // StartTime is parsed as a time of day on the current date, and the other times
                // are derived in minutes from it. Example: 22:00 with Duration 480,
                // BeforeAcceptable 30 and AfterAcceptable 60 gives end 06:00 next day, startbefore
                // 21:30 and endafter 07:00 next day.
                var start = System.DateTime.Parse(item.StartTime);
                var end = start.AddMinutes(item.Duration);
                var startbefore = start.AddMinutes(-item.BeforeAcceptable);
                var endafter = end.AddMinutes(item.AfterAcceptable);

                DateTime Shiftoutside100;
                DateTime Acceptoutside100;
                DateTime ShiftBefore;

                #endregion

                #region calk times

                // A shift ending past midnight is capped at 23:59:59 on its first row, and nextday
                // counts whole days of its length, at least 1. In the example, 8 hours is
                // TotalDays 0.33, which truncates to 0 and is raised to 1.
                if (end.Year > start.Year || end.DayOfYear > start.DayOfYear)
                {
                    Shiftoutside100 = twentyfour;//فراز بودن وقت تایمر در پایان واحد زمانی
                    var count = end.Subtract(start);
                    nextday = (int)count.TotalDays;
                    if (nextday == 0)
                        nextday = 1;
                }
                else Shiftoutside100 = end;

                // An after-margin crossing midnight caps the accept end on the first row.
                // nextacceptday counts whole days past end and is raised to 1 only when endafter
                // lies on a later day than end. In the example, end and endafter share the next
                // day, so it stays 0. A 20:00 start with Duration 180 and a 120-minute margin
                // gives end 23:00 and endafter 01:00, so it becomes 1.
                if (endafter.Year > start.Year || endafter.DayOfYear > start.DayOfYear)
                {
                    Acceptoutside100 = twentyfour;//فراز بودن وقت تایمر در پایان بازه ی قابل قبول
                    var count = endafter.Subtract(end);
                    nextacceptday = (int)count.TotalDays;
                    if (nextacceptday == 0 && endafter.DayOfYear > end.DayOfYear)
                        nextacceptday = 1;
                }
                else Acceptoutside100 = endafter;

                // A before-margin reaching into the previous day starts this row's margin at
                // 00:00, and preday counts whole days reaching back, at least 1. Example: 00:30
                // with a 60-minute margin gives startbefore 23:30 the day before, and preday 1.
                if (startbefore.Year < start.Year || startbefore.DayOfYear < start.DayOfYear)
                {
                    ShiftBefore = zero;//فراز بودن وقت زمان ورود به واحد زمانی
                    var count = start.Subtract(startbefore);
                    preday = (int)count.TotalDays;
                    if (preday == 0)
                        preday = 1;
                }
                else ShiftBefore = startbefore;

                #endregion

                // Rows already exist, so the top row is treated as the current day; the else
                // branch handles a shift placed on an empty stack.
                if (stpDays.Children.Count > 0)
                {
                    #region curr day shifts

                    // A shift starting no later than the top row's EndWork gets a new row, but
                    // only when its ID equals the previous shift's; a different ID stays on the
                    // current row. Example: an 08:00–16:00 shift following itself starts at 08:00,
                    // which is before 16:00, so it moves to a new row.
                    if (start.Subtract((stpDays.Children[0] as TimeBorder).EndWork).TotalMinutes <= 0 && lastID == item.ID)
                    {
                        AddTimeBorder();
                    }


                    #endregion

                    #region before day shifts
                    // The part of the before-margin that falls before midnight goes on
                    // Children[1], the row below the top, and full-day filler pieces cover the
                    // days between. With preday 1 no rows are added: the margin tail lands on the
                    // row below, and the shift lands on the current top row.
                    if (preday > 0)
                    {
                        for (int i = 0; i < preday - 2; i++)
                        {
                            AddTimeBorder();
                        }
                        // Only hour and minute are kept, moved onto twentyfour's date so the piece
                        // lies inside one row's 00:00–23:59:59 range; 23:30 from the previous day
                        // becomes 23:30 there.
                        startbefore = new DateTime(twentyfour.Year, twentyfour.Month, twentyfour.Day, startbefore.Hour, startbefore.Minute, 0);
                        (stpDays.Children[1] as TimeBorder).AddTime(item.Name, startbefore, twentyfour, false, item, 0);
                        for (int i = 0; i < preday - 1; i++)
                        {
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);
                            AddTimeBorder();
                        }
                    }
                    #endregion
                    (stpDays.Children[0] as TimeBorder).AddTime(item.Name, start, Shiftoutside100, ShiftBefore, Acceptoutside100, item, nextday > 0 ? 2 : 0);
                    // The piece just placed runs from start to the capped end with the capped
                    // margins, and passes 2 when the shift spills past midnight, otherwise 0. The
                    // spill then becomes filler rows for whole days and a final new row from 00:00
                    // to end.
                    if (nextday > 0)
                    {

                        #region next day shifts

                        // Pieces of the shift's working time pass true; pieces of acceptable
                        // margin pass false.
                        for (int i = 0; i < nextday - 1; i++)
                        {
                            AddTimeBorder();
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, true, item, 3);

                        }
                        AddTimeBorder();
                        // end is rebased onto zero's date with seconds dropped, so it falls inside
                        // the new row's range.
                        end = new DateTime(zero.Year, zero.Month, zero.Day, end.Hour, end.Minute, 0);
                        (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, end, true, item, 1);


                        #endregion
                        #region next acceptable day shifts

                        // When the after-margin crosses a further midnight, the rest of end's row
                        // is filled to 23:59:59, full days follow, and a final row runs to
                        // endafter. Otherwise the margin fits on end's row, from end to endafter.
                        if (nextacceptday > 0)
                        {
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, end, twentyfour, false, item, 3);

                            for (int i = 0; i < nextacceptday - 1; i++)
                            {
                                AddTimeBorder();
                                (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);

                            }
                            AddTimeBorder();
                            endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, endafter, false, item, 3);

                        }
                        else
                        {
                            endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, end, endafter, false, item, 2);
                        }

                        #endregion
                    }
                    else if (nextacceptday > 0)
                    {
                        #region only next acceptable day shifts

                        // The shift ends the same day, but its after-margin crosses midnight. The
                        // first row already holds the margin up to 23:59:59 through
                        // Acceptoutside100, so only the remainder goes on new rows. In the 20:00
                        // example, one new row gets 00:00–01:00.
                        for (int i = 0; i < nextacceptday - 1; i++)
                        {
                            AddTimeBorder();
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);
                        }
                        endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                        AddTimeBorder();
                        (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, endafter, false, item, 0);

                        #endregion
                    }
                }
                else
                {
                    #region empty stp


                    // PreDaysCount is recorded only here, when the stack is empty.
                    PreDaysCount = preday;
                    // The layout below mirrors the branch above, except that the before-margin
                    // needs its own extra row here.
                    AddTimeBorder();
                    #region before day shifts
                    // With preday 1 this gives two rows: the bottom row holds startbefore to
                    // 23:59:59 and the top row holds the shift. The 00:30 example puts
                    // 23:30–23:59:59 on the earlier day.
                    if (preday > 0)
                    {
                        EmptyFirstDay = true;
                        AddTimeBorder();
                        startbefore = new DateTime(twentyfour.Year, twentyfour.Month, twentyfour.Day, startbefore.Hour, startbefore.Minute, 0);
                        (stpDays.Children[1] as TimeBorder).AddTime(item.Name, startbefore, twentyfour, false, item, 0);
                        for (int i = 0; i < preday - 1; i++)
                        {
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);
                            AddTimeBorder();
                        }
                    }
                    #endregion
                    (stpDays.Children[0] as TimeBorder).AddTime(item.Name, start, Shiftoutside100, ShiftBefore, Acceptoutside100, item, nextday > 0 ? 2 : 0);
                    // The spill past midnight is handled the same way as in the branch above.
                    if (nextday > 0)
                    {

                        #region next day shifts

                        for (int i = 0; i < nextday - 1; i++)
                        {
                            AddTimeBorder();
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, true, item, 3);

                        }
                        AddTimeBorder();
                        end = new DateTime(zero.Year, zero.Month, zero.Day, end.Hour, end.Minute, 0);
                        (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, end, true, item, 1);


                        #endregion
                        #region next acceptable day shifts

                        if (nextacceptday > 0)
                        {
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, end, twentyfour, false, item, 3);

                            for (int i = 0; i < nextacceptday - 1; i++)
                            {
                                AddTimeBorder();
                                (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);
                            }
                            AddTimeBorder();
                            endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, endafter, false, item, 3);
                        }
                        else
                        {
                            endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, end, endafter, false, item, 2);
                        }

                        #endregion
                    }
                    else if (nextacceptday > 0)
                    {
                        #region only next acceptable day shifts

                        for (int i = 0; i < nextacceptday - 1; i++)
                        {
                            AddTimeBorder();
                            (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, twentyfour, false, item, 3);
                        }
                        endafter = new DateTime(zero.Year, zero.Month, zero.Day, endafter.Hour, endafter.Minute, 0);
                        AddTimeBorder();
                        (stpDays.Children[0] as TimeBorder).AddTime(item.Name, zero, endafter, false, item, 0);

                        #endregion
                    }

                    #endregion
                }

                // Remembers this shift's ID for the next shift's new-row test.
                if (lastID != item.ID)
                {
                    lastID = item.ID;
                }
               
            }
            // The label shows shifts.Count, the number of shift entries in the list.
            tbkTotalShft.Text = "تعداد ساعت کاری : " + shifts.Count;
        }
        public void SetWorkTimeCount(int count)
        {
            // Overrides the footer count with the caller's number until the next SetShifts writes
            // shifts.Count again.
            tbkTotalShft.Text = "تعداد ساعت کاری : " + count;
        }
        public void UpdateDayCaptions(string StartDate, int PreDays)
        {
            // SetShifts does not date rows, so captions change only when this is called after a
            // rebuild.
            this.PreDays = PreDays;
            this.StartDate = StartDate;
            UpdateDayCaptions();
        }


        private void UpdateDayCaptions()
        {
            if (!string.IsNullOrEmpty(StartDate))
            {
                // Dating starts PreDaysCount days before StartDate at the bottom row and steps one
                // day per row toward the top. Example: PreDaysCount 1 with three rows gives the
                // bottom row S-1, the middle row S and the top row S+1, where S is StartDate.
                var strdate = System.DateTime.Parse(StartDate).AddDays(-PreDaysCount);

                // The loop runs from the last child because rows are inserted on top, which leaves
                // the earliest day at the end.
                for (int i = stpDays.Children.Count - 1; i >= 0; i--)
                {
                    (stpDays.Children[i] as TimeBorder).Date = strdate;
                    (stpDays.Children[i] as TimeBorder).DayCaption =
                        PersianDate.GetDay(((int)strdate.DayOfWeek)) + "   " +
                        strdate.ToString("yyyy/MM/dd");
                    // Each row also gets a caption joining PersianDate.GetDay for the weekday
                    // number with the formatted date.
                    strdate = strdate.AddDays(1);
                }
                // The total counts every row, including margin-only rows.
                tbkTotalDay.Text = "تعداد کل روزها : " + stpDays.Children.Count;
            }
        }
    

        public DateTime GetLastDate()
        {
            // Children[0] is the top and latest row, so this returns the last day's date; an empty
            // stack returns a fixed sentinel date far in the past.
            if(stpDays.Children.Count>0)
                return (stpDays.Children[0] as TimeBorder).Date;
            return new DateTime(1000,1,1);
        }

        public DateTime GetLastStartShiftDate()
        {
            // Uses the last shift in list order, not the latest in time. No shifts, or an unset
            // Date, returns the same sentinel as GetLastDate.
            var last=shifts.LastOrDefault();
            if (last != null)
            {
                if (last.Date.HasValue)
                {
                    return last.Date.Value;
                }
            }
            return new DateTime(1000, 1, 1);
        }

        public void RepeatSelectedShift(int count)
        {
            // Without shifts or a selection nothing happens, not even a rebuild.
            if (shifts.Count > 0 && SelectedShift.Count > 0)
            {
                int index = 0;
                // Each selected shift's list position is stored in Index, and the highest one
                // becomes the insertion point, so the copies go right after the last selected
                // shift.
                foreach (var item in SelectedShift)
                {
                    item.Index = shifts.IndexOf(item);
                    if (item.Index > index)
                        index = item.Index;
                }
                int lastindex = -1;
                // Sorting by position makes each round copy the selection in list order.
                SelectedShift=SelectedShift.OrderBy(p => p.Index).ToList();
                // Example: A at position 2 and B at 3, count 2. index starts at 3; round 0 inserts
                // A' at 4 and B' at 5, and round 1 inserts A'' at 6 and B'' at 7.
                for (int i = 0; i < count; i++)
                {
                    foreach (var item in SelectedShift)
                    {
                        // lastindex marks the round whose first copy is already made: the first
                        // copy in each round is built with true, and the others with the source's
                        // own AddedDay.
                        if (i == lastindex)
                        {
                            shifts.Insert(++index, new Shift(item,item.AddedDay));
                        }
                        else
                        {
                            lastindex = i;
                            shifts.Insert(++index, new Shift(item, true));
                        }
                    }
                }
                SetShifts();
            }
        }

        public void CopyShifts(TimePattern newpattern)
        {
            // Appends copies to the target's existing shifts without clearing them, then rebuilds
            // the target; a source with no shifts leaves the target untouched.
            if (shifts.Count > 0)
            {
                foreach (var item in shifts)
                {
                    newpattern.shifts.Add(new Shift(item,item.AddedDay));
                }
                newpattern.SetShifts();
            }
        }
        #region events
        private void btnRepeat_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {


        }

        private void btnSelectShift_Click(object sender, RoutedEventArgs e)
        {
            // Resetting to 0 makes the next AddShift append, whatever a row menu set before.
            InsertType = 0;
            InsertShift?.Invoke(this, null);
        }

        private void btnAddDay_Click(object sender, RoutedEventArgs e)
        {
            // Only raises InsertDay; rows are added through AddDay.
            InsertDay?.Invoke(this, null);
        }
        public void AddDay()
        {
            // The row appears at once, but SetShifts discards it; it comes back only because the
            // flag marks the next added shift AddedDay.
            addednewday = true;
            AddTimeBorder();
        }
        public void AddDay(int count)
        {
            // Same as AddDay, with the row added count times and the flag set once.
            addednewday = true;
            for (int i = 0; i < count; i++)
            {
                AddTimeBorder();
            }
        }

        private void btnRepeatShift_Click(object sender, RoutedEventArgs e)
        {
            RepeatShift?.Invoke(this, null);
        }

        private void btnDeleteShift_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedShift();
        }
        void DeleteSelectedShift()
        {
            // Only raises DeleteShift; this control does not remove any shift itself.
            DeleteShift?.Invoke(this, null);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click raises DoubleClick.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    DoubleClick?.Invoke(sender, e);
                }
            }
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete is caught in the tunnelling preview phase, before child controls handle it,
            // and raises the same event as the delete button.
            if (e.Key == Key.Delete)
            {
                DeleteSelectedShift();
            }
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (shifts != null)
            {
                // Clears the list, the selection, the rows and both labels, then raises
                // DeleteAllShift.
                shifts.Clear();
                SelectedShift.Clear();
                EmptyFirstDay = false;
                stpDays.Children.Clear();
                tbkTotalDay.Text = "تعداد کل روزها : 0";
                tbkTotalShft.Text = "تعداد ساعت کاری : 0";
                DeleteAllShift?.Invoke(this, null);
            }
        }
        #endregion

        /// <summary>
        /// برداشتن انتخاب کردن تمام زمان های
        /// </summary>
        private void Unselect()
        {
            // Clears both the selection list and every shift's IsSelected flag, then rebuilds all
            // rows from the list.
            SelectedShift.Clear();
            foreach (var item in shifts)
            {
                item.IsSelected = false;
            }
            SetShifts();
        }

        private void btnSelectShift_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover over the select-shift button is re-raised as this control's own MouseEnter,
            // with null args.
            MouseEnter?.Invoke(this, null);
        }

        private void btnSelectShift_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the select-shift button is re-raised as this control's own MouseLeave, with
            // null args.
            MouseLeave?.Invoke(this, null);
        }
    }
}
