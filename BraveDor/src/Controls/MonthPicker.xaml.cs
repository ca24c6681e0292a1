/*
 * Draws one Persian-calendar month as a grid of 42 day buttons and marks days on it. Setting Date,
 * or Month (which derives a Date), calls Reset. Reset fills the grid with the tail of the previous
 * month, the current month and the start of the next, then tints today, the last column and any
 * matching Holidays entries. The Loaded handler supplies today's date when neither property was
 * set first. Clicking a day toggles its Tag mark and re-raises the control's Click event.
 */
using BraveDor.Model;
using BelroroUtils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraveDor.Controls
{
    /// <summary>
    /// Interaction logic for MonthPicker.xaml
    /// </summary>
    public partial class MonthPicker : UserControl
    {
        /// <summary>
        /// Six rows of seven cells; index i is cell i in reading order.
        /// </summary>
        private Button[] days = new Button[42];

        /// <summary>
        /// Used by Reset for every conversion of Date into Persian year, month and day.
        /// </summary>
        private readonly System.Globalization.PersianCalendar pc = new System.Globalization.PersianCalendar();

        public event RoutedEventHandler Click;

        /// <summary>
        /// Read only inside Reset, so changing this list has no visible effect until the next
        /// Reset; null or empty skips holiday marking.
        /// </summary>
        public System.Collections.Generic.List<BraveDor.Model.Calendar_Tbl> Holidays;

        /// <summary>
        /// Set by the Date and Month callbacks so that UserControl_Loaded does not replace an
        /// explicit date with today.
        /// </summary>
        private bool IsSet;

        /// <summary>
        /// Reset compares this with Date to draw a border on one day.
        /// </summary>
        private DateTime SelectedDate;

        public MonthPicker()
        {
            InitializeComponent();

            // The order must match the grid layout, because Reset computes cell positions purely
            // from array indices.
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
        }

        /// <summary>
        /// Registered without a change callback, so it is only stored for binding.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(MonthPicker));

        /// <summary>
        /// Defaults to DateTime.MinValue; every change redraws the grid through
        /// OnDatePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
        DependencyProperty.Register("Date", typeof(DateTime), typeof(MonthPicker),
        new PropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(OnDatePropertyChanged)));

        /// <summary>
        /// Defaults to 0, which raises no change; a later value becomes the Persian month of Date.
        /// </summary>
        public static readonly DependencyProperty MonthProperty =
        DependencyProperty.Register("Month", typeof(int), typeof(MonthPicker),
        new PropertyMetadata(0, new PropertyChangedCallback(OnMonthPropertyChanged)));

        private static void OnDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthPicker obj = d as MonthPicker;

            if (e.NewValue != null)
            {
                obj.IsSet = true;
                // Writing back the value the property already holds raises no further change, so
                // the callback does not recurse.
                obj.Date = (DateTime)e.NewValue;
                obj.Reset();
            }
        }

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        private static void OnMonthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthPicker obj = d as MonthPicker;

            if (e.NewValue != null)
            {
                obj.IsSet = true;
                obj.Month = (int)e.NewValue;
                // Example: Month = 7 gives day 2 of month 7 in the current Persian year, and
                // assigning Date redraws through OnDatePropertyChanged. A month outside 1 to 12
                // makes ToDateTime throw ArgumentOutOfRangeException.
                obj.Date = new System.Globalization.PersianCalendar().ToDateTime(PersianDate.GetYear(DateTime.Now), (int)e.NewValue, 2, 0, 0, 0, 0);
            }
        }

        public int Month
        {
            get { return (int)GetValue(MonthProperty); }
            set { SetValue(MonthProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsSet)
            {
                Date = DateTime.Now;
            }
            Reset();
        }

        public void Reset()
        {
            var m = pc.GetMonth(Date);
            var y = pc.GetYear(Date);
            // d is the first day of the shown month; its weekday sets the grid offset.
            var d = pc.ToDateTime(y, m, 1, 0, 0, 0, 0);

            var lm = m - 1;
            var ly = y;
            // January-like wrap: month 1 looks back to month 12 of the previous Persian year.
            if (lm == 0)
            {
                lm = 12;
                ly--;
            }

            int LastMonthDays = pc.GetDaysInMonth(ly, lm);
            // The value returned by PersianDate.GetDayNo is used as the cell index of day 1, so it
            // also equals the count of leading cells.
            int startOfTheMonth = PersianDate.GetDayNo((int)pc.GetDayOfWeek(d));
            int DaysInCurrentMonth = pc.GetDaysInMonth(y, m);

            // Filled backwards so the numbers count down. Example: offset 3 and a 31-day previous
            // month put 31, 30, 29 in cells 2, 1, 0.
            for (int i = startOfTheMonth - 1; i >= 0; i--)
            {
                days[i].IsEnabled = false;
                days[i].Content = LastMonthDays;
                days[i].Foreground = Brushes.LightGray;
                days[i].Background = Brushes.Transparent;
                LastMonthDays--;
            }

            // Example: offset 3 and a 31-day month give 34, so cells 3 to 33 hold days 1 to 31.
            int endOfTheMonth = startOfTheMonth + DaysInCurrentMonth;

            for (int i = startOfTheMonth; i < endOfTheMonth; i++)
            {
                days[i].IsEnabled = true;
                days[i].Content = i + 1 - startOfTheMonth;
                days[i].Foreground = Brushes.White;
                days[i].Background = Brushes.Transparent;
                // A mark left from the year shown before is cleared; Holidays sets it again below.
                days[i].Tag = null;
            }

            // Continuing that example, cells 34 to 41 hold 1 to 8 of the next month.
            for (int i = endOfTheMonth; i < 42; i++)
            {
                days[i].IsEnabled = false;
                days[i].Content = i + 1 - endOfTheMonth;
                days[i].Foreground = Brushes.LightGray;
                days[i].Background = Brushes.Transparent;
            }

            var realday = PersianDate.GetDay(DateTime.Now);
            var realmonth = PersianDate.GetMonth(DateTime.Now);
            var realyear = PersianDate.GetYear(DateTime.Now);

            if (m == realmonth && y == realyear)
            {
                // Example: offset 3 and today being day 5 gives cell 7.
                int realdayposition = realday + startOfTheMonth - 1;
                days[realdayposition].Foreground = Brushes.WhiteSmoke;
                days[realdayposition].Background = new SolidColorBrush(Color.FromArgb(120, 200, 255, 0));
            }

            if (SelectedDate.Year == Date.Year && SelectedDate.Month == Date.Month)
            {
                int dayposition = pc.GetDayOfMonth(SelectedDate) + startOfTheMonth - 1;
                days[dayposition].BorderBrush = Brushes.OrangeRed;
            }

            // Visits cells 6, 13, 20, 27, 34 and 41, the last column of each row; only
            // current-month days get the tint.
            for (int i = 6; i < 42; i += 7)
            {
                if (days[i].IsEnabled)
                {
                    days[i].Foreground = Brushes.WhiteSmoke;
                    days[i].Background = new SolidColorBrush(Color.FromArgb(150, 255, 70, 70));
                }
            }

            if (Holidays == null || Holidays.Count == 0)
            {
                return;
            }

            for (int i = 0; i < 42; i++)
            {
                if (days[i].IsEnabled)
                {
                    // Enabled cells hold the int day number written by the second loop.
                    int day = Convert.ToInt32(days[i].Content);
                    // Matches on the Persian year and month shown plus the cell's day; a hit marks
                    // the cell with Tag 1, the same mark a click toggles.
                    var h = Holidays.Where(r => r.DYear == y && r.DMonth == m && r.DDay == day).FirstOrDefault();
                    if (h != null)
                    {
                        days[i].Tag = 1;
                        days[i].Foreground = Brushes.WhiteSmoke;
                        days[i].Background = new SolidColorBrush(Color.FromArgb(150, 255, 80, 80));
                    }
                    else
                    {
                        days[i].Tag = null;
                    }
                }
            }
        }

        private void Btn01_Click(object sender, RoutedEventArgs e)
        {
            // Works through sender, so it applies to whichever day button raised the click.
            Button bt = sender as Button;
            // A null Tag means unmarked; the toggle sets or clears the same mark and tint Reset
            // gives holidays, and clearing leaves a plain transparent background.
            if (bt.Tag == null)
            {
                bt.Tag = 1;
                bt.Background = new SolidColorBrush(Color.FromArgb(150, 255, 80, 80));
            }
            else
            {
                bt.Tag = null;
                bt.Background = Brushes.Transparent;
            }

            // The original sender is passed on so subscribers can read the clicked button's
            // Content and Tag.
            if (Click != null)
            {
                Click(sender, e);
            }
        }
    }
}
