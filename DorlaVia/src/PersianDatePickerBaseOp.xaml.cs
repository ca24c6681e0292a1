/*
 * Shows a Persian-calendar date picker built from named buttons: a 6-by-7 grid of day buttons, 12
 * month buttons and 10 year buttons, plus one header button that steps between the three grids.
 * Navigation reads the Date dependency property through a PersianCalendar, changes the year, month
 * or day, clamps the day to the target month's length and writes Date back; Reset then repaints
 * the day grid from Date. Which grid is visible acts as the mode, and it decides what the
 * previous, next and header buttons do. Picking a day records SelectedDate and raises the bubbling
 * SelectedDateChanged routed event, then the plain Click event. The preday, premon and preyea
 * indexes point at the highlighted buttons so the next change can clear them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BelroroUtils;
using DorlaVia.Source;
using System.Globalization;

namespace DorlaVia
{
    public partial class PersianDatePickerBaseOp : UserControl
    {
        /// <summary>
        /// The default is DateTime.Now taken once, when the type is initialised, so each instance
        /// shares that same default moment.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime), typeof(PersianDatePickerBaseOp),
            new PropertyMetadata(DateTime.Now, OnDatePropertyChanged));

        private static void OnDatePropertyChanged(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            PersianDatePickerBaseOp dp = d as PersianDatePickerBaseOp;
            if (e.NewValue != null)
            {
                dp.IsSet = true;
                // Writing Date back from inside its own change callback sets the same value again.
                // Its only visible effect is the IsSet flag, which keeps Loaded from overwriting
                // the date with CurDate.
                dp.SetCurrentValue(DateProperty, e.NewValue);
            }
        }
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
        /// <summary>
        /// Registered under the name SelectedDateChanged with bubbling routing, so an ancestor
        /// element can handle it without a reference to this control.
        /// </summary>
        public static readonly RoutedEvent DateChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedDateChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(PersianDatePickerBaseOp));

        public event RoutedEventHandler SelectedDateChanged
        {
            add { AddHandler(DateChangedEvent, value); }
            remove { RemoveHandler(DateChangedEvent, value); }
        }

        public event RoutedEventHandler Click;

        void OnSelectedDateChanged()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DateChangedEvent);
            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// Static, so every instance of the control shares it; it is read in UserControl_Loaded and
        /// written in btn01_Click.
        /// </summary>
        private static DateTime CurDate = DateTime.Now;
        bool IsSet;
        /// <summary>
        /// Slots are filled in XAML name order, so an array index is a grid position, row by row:
        /// slot 6 is the seventh column of the first row.
        /// </summary>
        private Button[] days = new Button[42];
        private Button[] years = new Button[10];
        private Button[] months = new Button[12];

        PersianCalendar pc = new PersianCalendar();
        /// <summary>
        /// Array indexes of the day, month and year buttons that carry a highlight; each starts at
        /// 0, and handlers repaint that slot plain before moving the highlight.
        /// </summary>
        int preday, premon, preyea;
        /// <summary>
        /// Stays DateTime.MinValue until a day is clicked, and Reset treats that value as nothing
        /// selected.
        /// </summary>
        DateTime SelectedDate;

        #region Constructors
        public PersianDatePickerBaseOp()
        {
            // Set before InitializeComponent so XAML bindings resolve against this object as soon
            // as they are created.
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
            // Add any initialization after the InitializeComponent() call.
            days[0] = btn01;
            days[1] = btn02;
            days[2] = btn03;
            days[3] = btn04;
            days[4] = btn05;
            days[5] = btn06;
            days[6] = btn07;
            days[7] = btn08;
            days[8] = btn09;
            days[9] = btn10;
            days[10] = btn11;
            days[11] = btn12;
            days[12] = btn13;
            days[13] = btn14;
            days[14] = btn15;
            days[15] = btn16;
            days[16] = btn17;
            days[17] = btn18;
            days[18] = btn19;
            days[19] = btn20;
            days[20] = btn21;
            days[21] = btn22;
            days[22] = btn23;
            days[23] = btn24;
            days[24] = btn25;
            days[25] = btn26;
            days[26] = btn27;
            days[27] = btn28;
            days[28] = btn29;
            days[29] = btn30;
            days[30] = btn31;
            days[31] = btn32;
            days[32] = btn33;
            days[33] = btn34;
            days[34] = btn35;
            days[35] = btn36;
            days[36] = btn37;
            days[37] = btn38;
            days[38] = btn39;
            days[39] = btn40;
            days[40] = btn41;
            days[41] = btn42;

            months[0] = btnM01;
            months[1] = btnM02;
            months[2] = btnM03;
            months[3] = btnM04;
            months[4] = btnM05;
            months[5] = btnM06;
            months[6] = btnM07;
            months[7] = btnM08;
            months[8] = btnM09;
            months[9] = btnM10;
            months[10] = btnM11;
            months[11] = btnM12;

            years[0] = btnY01;
            years[1] = btnY02;
            years[2] = btnY03;
            years[3] = btnY04;
            years[4] = btnY05;
            years[5] = btnY06;
            years[6] = btnY07;
            years[7] = btnY08;
            years[8] = btnY09;
            years[9] = btnY10;
        }
        #endregion
        #region Control Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A date given before Loaded is kept; otherwise Date starts as CurDate. That is the
            // process start time, or the last day clicked in any instance that has a Click
            // handler.
            if (!IsSet)
            {
                Date = CurDate;
            }
            // Whatever grid was showing before, loading always returns the control to the day grid
            // and repaints it.
            griDays.Visibility = Visibility.Visible;
            griMonths.Visibility = Visibility.Hidden;
            griYears.Visibility = Visibility.Hidden;
            Reset();
        }
        private void btnNextMonth_Click(object sender, RoutedEventArgs e)
        {
            int day = pc.GetDayOfMonth(Date);
            int mon = pc.GetMonth(Date);
            int yea = pc.GetYear(Date);
            int i, len;

            // In the day grid this moves one month, in the month grid one year, and in the year
            // grid ten years.
            if (griDays.Visibility == Visibility.Visible)
            {
                mon++;
                if (mon == 13)
                {
                    mon = 1;
                    yea = yea + 1;
                }
                // Clamping keeps ToDateTime from getting a day the month lacks; for example, day
                // 31 of month 6 moved forward becomes day 30 of month 7, since months 7 to 11 have
                // 30 days.
                len = pc.GetDaysInMonth(yea, mon);
                if (day > len)
                {
                    day = len;
                }
                Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
                Reset();
                return;
            }
            if (griMonths.Visibility == Visibility.Visible)
            {
                yea = yea + 1;
                len = pc.GetDaysInMonth(yea, mon);
                if (day > len)
                {
                    day = len;
                }
                Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
                // Only the header changes here; the month buttons keep their highlight because the
                // month itself is unchanged.
                btnYearMonth.Content = yea;
                return;
            }
            yea += 10;
            len = pc.GetDaysInMonth(yea, mon);
            if (day > len)
            {
                day = len;
            }
            Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
            // Rounds down to the decade start and relabels the ten year buttons from there; for
            // example, 1413 gives labels 1410 to 1419.
            i = yea / 10;
            i = i * 10;

            for (int j = 0; j < 10; j++)
            {
                years[j].Content = i++;
            }
        }
        /// <summary>
        /// Mirrors btnNextMonth_Click with backward steps: month 1 wraps to month 12 of the
        /// previous year, and the month and year grids step by one and ten years.
        /// </summary>
        private void btnPreMonth_Click(object sender, RoutedEventArgs e)
        {
            int day = pc.GetDayOfMonth(Date);
            int mon = pc.GetMonth(Date);
            int yea = pc.GetYear(Date);
            int i, len;

            if (griDays.Visibility == Visibility.Visible)
            {
                mon--;
                if (mon == 0)
                {
                    mon = 12;
                    yea = yea - 1;
                }
                len = pc.GetDaysInMonth(yea, mon);
                if (day > len)
                {
                    day = len;
                }
                Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
                Reset();
                return;
            }
            if (griMonths.Visibility == Visibility.Visible)
            {
                yea = yea - 1;
                len = pc.GetDaysInMonth(yea, mon);
                if (day > len)
                {
                    day = len;
                }
                Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
                btnYearMonth.Content = yea;
                return;
            }
            yea -= 10;
            len = pc.GetDaysInMonth(yea, mon);
            if (day > len)
            {
                day = len;
            }
            Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
            i = yea / 10;
            i = i * 10;

            for (int j = 0; j < 10; j++)
            {
                years[j].Content = i++;
            }
        }
        /// <summary>
        /// Cycles the view from days to months to years and back to days, moving the highlight to
        /// the button that matches Date on each step.
        /// </summary>
        private void btnYearMonth_Click(object sender, RoutedEventArgs e)
        {
            int mon, yea, len, i;

            if (griDays.Visibility == Visibility.Visible)
            {
                // Months are 1 to 12 and buttons 0 to 11, hence the minus one.
                mon = pc.GetMonth(Date) - 1;
                months[premon].Foreground = Brushes.DarkGray;
                months[premon].Background = Brushes.Transparent;
                months[mon].Foreground = Brushes.White;
                months[mon].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
                premon = mon;
                btnYearMonth.Content = pc.GetYear(Date).ToString();
                griDays.Visibility = Visibility.Hidden;
                griMonths.Visibility = Visibility.Visible;
                return;
            }
            if (griMonths.Visibility == Visibility.Visible)
            {
                yea = pc.GetYear(Date);
                // len becomes the decade start and yea the offset within it; for 1403, the buttons
                // are labelled 1400 to 1409 and button 3 is highlighted.
                len = yea / 10;
                len = len * 10;
                yea -= len;
                for (i = 0; i < 10; i++)
                {
                    years[i].Content = len++;
                }
                years[preyea].Foreground = Brushes.DarkGray;
                years[preyea].Background = Brushes.Transparent;
                years[yea].Foreground = Brushes.White;
                years[yea].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
                preyea = yea;
                btnYearMonth.IsEnabled = true;
                btnYearMonth.Content = "سال";
                griMonths.Visibility = Visibility.Hidden;
                griYears.Visibility = Visibility.Visible;
                return;
            }
            // Only reached from the year grid, so a header click there goes back to the days
            // without changing Date.
            griYears.Visibility = Visibility.Hidden;
            griDays.Visibility = Visibility.Visible;
            Reset();
        }
        #endregion
        #region General Functions
        /// <summary>
        /// Repaints the day grid for Date's month, with earlier-month days before it, the month's
        /// own days and later-month days after it, all 42 slots filled.
        /// </summary>
        public void Reset()
        {
            int mon = pc.GetMonth(Date);
            int yea = pc.GetYear(Date);
            btnYearMonth.Content = PersianDate.GetMonth(mon) + " " + yea.ToString();

            DateTime CurrentFirstDay;

            CurrentFirstDay = pc.ToDateTime(yea, mon, 1, 0, 0, 0, 0);
            int i, len, len0, wk;
            // Finds the previous month, wrapping month 1 back to month 12 of the year before,
            // because its length gives the numbers for the leading cells.
            int tmpMonth = mon - 1;
            int tmpyea = yea;
            if (tmpMonth == 0)
            {
                tmpMonth = 12;
                tmpyea--;
            }
            len0 = pc.GetDaysInMonth(tmpyea, tmpMonth);
            // wk is the slot of the month's first day, and so also the count of leading cells
            // taken by the previous month.
            wk = PersianDate.GetDayNo((int)pc.GetDayOfWeek(CurrentFirstDay));
            len = pc.GetDaysInMonth(yea, mon);
            // Clears the old selection look before repainting, so a border from another month does
            // not stay on that slot.
            days[preday].Foreground = Brushes.White;
            days[preday].Background = Brushes.Transparent;
            days[preday].BorderBrush = Brushes.Transparent;
            // Fills slots backwards from wk-1 with counts down from the previous month's last day;
            // if that month has 30 days and wk is 3, slots 2, 1 and 0 show 30, 29 and 28.
            for (i = wk - 1; i >= 0; i--)
            {
                days[i].IsEnabled = false;
                days[i].Content = len0;
                days[i].Foreground = Brushes.LightGray;
                days[i].Background = Brushes.Transparent;
                len0--;
            }
            i = wk + len;

            // Enabled cells are only the current month's days; slot j shows day j+1-wk, so with wk
            // 3 slot 3 is day 1.
            for (int j = wk; j < i; j++)
            {
                days[j].IsEnabled = true;
                days[j].Content = j + 1 - wk;
                days[j].Foreground = Brushes.DarkGray;
                days[j].Background = Brushes.Transparent;
            }
            // Trailing cells restart at 1 for the next month and stay disabled, so btn01_Click can
            // only receive a day of the shown month.
            for (int j = i; j < 42; j++)
            {
                days[j].IsEnabled = false;
                days[j].Content = j + 1 - i;
                days[j].Foreground = Brushes.LightGray;
                days[j].Background = Brushes.Transparent;
            }

            int nowDay = PersianDate.GetDay(DateTime.Now);
            int nowMonth = PersianDate.GetMonth(DateTime.Now);
            int nowYear = PersianDate.GetYear(DateTime.Now);
            // Today is filled green only when the shown month is the current one; day 10 with wk 3
            // lands in slot 12.
            if (mon == nowMonth && yea == nowYear)
            {
                len = nowDay + wk - 1;
                days[len].Foreground = Brushes.White;
                days[len].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
            }

            // The selected day gets only an orange-red border, so it can share a cell with today's
            // green fill.
            if (SelectedDate != DateTime.MinValue && pc.GetYear(SelectedDate) == yea)
            {
                if (pc.GetMonth(SelectedDate) == mon)
                {
                    len = pc.GetDayOfMonth(SelectedDate) + wk - 1;
                    days[len].BorderBrush = Brushes.OrangeRed;
                }
            }
            // Slots 6, 13, 20 and so on form the seventh column; only enabled cells there are
            // repainted, so leading and trailing days keep their gray.
            for (int j = 6; j < 42; j += 7)
            {
                if (days[j].IsEnabled)
                {
                    days[j].Foreground = Brushes.White;
                    days[j].Background = Brushes.IndianRed;
                }
            }

            // Moving focus to the previous-month button keeps keyboard focus on a button that
            // stays enabled after the repaint.
            btnPreMonth.Focus();
        }
        /// <summary>
        /// Shared handler for all twelve month buttons; it finds the clicked button's index by
        /// reference, and that index plus one is the month number.
        /// </summary>
        private void btnM01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.Foreground = Brushes.White;
            btn.Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));

            int index;
            for (index = 0; index < 12; index++)
            {
                if (months[index] == btn)
                {
                    break;
                }
            }
            months[premon].Foreground = Brushes.DarkGray;
            months[premon].Background = Brushes.Transparent;
            premon = index;
            index++;
            int day = pc.GetDayOfMonth(Date);
            int yea = pc.GetYear(Date);

            // Keeps the year, and clamps the day to the chosen month; day 31 moved to month 12
            // becomes 29 or 30, by year.
            int len = pc.GetDaysInMonth(yea, index);
            if (day > len)
            {
                day = len;
            }
            Date = pc.ToDateTime(yea, index, day, 0, 0, 0, 0);
            griDays.Visibility = Visibility.Visible;
            griMonths.Visibility = Visibility.Hidden;
            Reset();
        }
        /// <summary>
        /// Shared handler for the ten year buttons; the year comes from the clicked button's label,
        /// not its index.
        /// </summary>
        private void btnY01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.Foreground = Brushes.White;
            btn.Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
            int index;
            for (index = 0; index < years.Length; index++)
            {
                if (years[index] == btn)
                {
                    break;
                }
            }
            years[preyea].Foreground = Brushes.DarkGray;
            years[preyea].Background = Brushes.Transparent;
            preyea = index;

            // The label holds the year number set by the decade loops, so it converts straight to
            // the target year.
            index = Convert.ToInt32(years[index].Content);

            int day = pc.GetDayOfMonth(Date);
            int mon = pc.GetMonth(Date);
            // Keeps the month and clamps the day; day 30 of month 12 becomes 29 when the chosen
            // year's month 12 has only 29 days.
            int len = pc.GetDaysInMonth(index, mon);
            if (day > len)
            {
                day = len;
            }
            Date = pc.ToDateTime(index, mon, day, 0, 0, 0, 0);
            griDays.Visibility = Visibility.Visible;
            griYears.Visibility = Visibility.Hidden;
            Reset();
        }

        #endregion

        #region button montages
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void btn01_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        private void btn01_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        private void btn01_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        private void popComment_Opened(object sender, EventArgs e)
        {
            tbxComment.Focus();
        }
        /// <summary>
        /// Ctrl+Enter in the comment box calls the save handler; Modifiers must equal Control
        /// alone, so Ctrl+Shift+Enter does nothing.
        /// </summary>
        private void tbxComment_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    // Called with null sender and args, so the save handler must not read either.
                    btnSave_Click(null, null);
                }
            }
        }
        /// <summary>
        /// Formats a year, month and day as year/MM/dd with two-digit padding; 1403, 5, 7 gives
        /// 1403/05/07.
        /// </summary>
        string GetDueDate(int y, int m, int d)
        {
            return y.ToString() + "/" + m.ToString("D2") + "/" + d.ToString("D2");
        }
        /// <summary>
        /// Shared handler for the day buttons; since only the current month's cells are enabled,
        /// the label is a valid day of Date's month.
        /// </summary>
        private void btn01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int day = Convert.ToInt32(btn.Content);
            int mon = pc.GetMonth(Date);
            int yea = pc.GetYear(Date);
            Date = pc.ToDateTime(yea, mon, day, 0, 0, 0, 0);
            SelectedDate = Date;
            // Clears the border from the old cell first, then puts it on the clicked one.
            days[preday].BorderBrush = Brushes.Transparent;
            btn.BorderBrush = Brushes.OrangeRed;
            // Works out wk again from the month's first day, so preday is the clicked cell's slot
            // and Reset clears the right cell.
            DateTime firstDay = pc.ToDateTime(yea, mon, 1, 0, 0, 0, 0);
            int nowWeek = PersianDate.GetDayNo((int)pc.GetDayOfWeek(firstDay));
            preday = day + nowWeek - 1;
            // The routed event is raised before the Click handlers run, so SelectedDateChanged
            // listeners see the new Date first.
            OnSelectedDateChanged();
            if (Click != null)
            {
                // CurDate is static and is only updated when a Click handler is attached.
                // UserControl_Loaded starts Date from it, so every instance of this control that
                // has no date yet opens on the last date picked here.
                CurDate = Date;
                Click.Invoke(sender, e);
            }
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        { 
        }
        #endregion
    }
}
