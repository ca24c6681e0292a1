/*
 * Lets the user enter a Persian-calendar date in three digit-only boxes (day, month, year) or pick
 * one from a popup calendar. The date is held in two forms: the `date` field, and a
 * "year/month/day" string. Each box's LostFocus handler clamps its value and rebuilds the string
 * through the DateString setter. It then calls SetDate, which trims the day to the month's length
 * and converts the string through the Date setter. The popup reuses one calendar control, which is
 * seeded from the boxes and writes its choice back to them on click. SelectedDateChange is raised
 * from UserControl_LostFocus once all three boxes hold text.
 */
using DorlaVia.Source;
using BelroroUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for PersianDatePicker.xaml
    /// </summary>
    public partial class PersianDatePicker : UserControl
    {
        /// <summary>
        /// Created once in the constructor and reused for every opening of the calendar.
        /// </summary>
        Popup popup;
        /// <summary>
        /// Last "year/month/day" string assigned through DateString or Text. The Date setter does
        /// not update it.
        /// </summary>
        String datestring;
        DateTime date;
        /// <summary>
        /// Calendar control shown inside the popup. Its Click handler is attached once, in the
        /// constructor.
        /// </summary>
        PersianDatePickerOp pd;
        /// <summary>
        /// Setting Date rewrites all three boxes, with day and month zero-padded to two digits. It
        /// does not change the stored date string.
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                tbxDay.Text = PersianDate.GetDay(value).ToString().PadLeft(2, '0');
                tbxMonth.Text = PersianDate.GetMonth(value).ToString().PadLeft(2, '0');
                tbxYear.Text = PersianDate.GetYear(value).ToString();
            }
        }
        /// <summary>
        /// A null assignment is ignored, so the previous date and box contents stay as they were.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return date; }
            set
            {
                if (value != null)
                {
                    Date = value.Value;
                }
            }
        }
        /// <summary>
        /// The string is always stored. The boxes are only touched once tbxDay exists. A non-empty
        /// string that GetPersianDate cannot convert leaves both the date and the boxes unchanged,
        /// while an empty string clears all three boxes.
        /// </summary>
        public String DateString
        {
            get { return datestring; }
            set
            {
                datestring = value;
                if (tbxDay != null)
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        DateTime? d = PersianDate.GetPersianDate(value, '/');
                        if (d != null)
                        {
                            date = d.Value;
                            tbxDay.Text = PersianDate.GetDay(d.Value).ToString().PadLeft(2, '0');
                            tbxMonth.Text = PersianDate.GetMonth(d.Value).ToString().PadLeft(2, '0');
                            tbxYear.Text = PersianDate.GetYear(d.Value).ToString();
                        }
                    }
                    else
                    {
                        tbxDay.Text = "";
                        tbxMonth.Text = "";
                        tbxYear.Text = "";
                    }
                }
            }
        }
        public String Text
        {
            get { return datestring; }
            set { DateString = value; }
        }

        /// <summary>
        /// Raised by UserControl_LostFocus with null event arguments.
        /// </summary>
        public event SelectionChangedEventHandler SelectedDateChange;
        public PersianDatePicker()
        {
            this.DataContext = ControlBrush.AppBrush;
            InitializeComponent();
            popup = new Popup();
            pd = new PersianDatePickerOp();
            pd.Click += Pd_Click;
            if (!String.IsNullOrEmpty(DateString))
            {
                DateTime? d = PersianDate.GetPersianDate(DateString, '/');
                if (d != null)
                {
                    tbxDay.Text = PersianDate.GetDay(d.Value).ToString().PadLeft(2, '0');
                    tbxMonth.Text = PersianDate.GetMonth(d.Value).ToString().PadLeft(2, '0');
                    tbxYear.Text = PersianDate.GetYear(d.Value).ToString();
                }
                else
                {
                    tbxDay.Text = "";
                    tbxMonth.Text = "";
                    tbxYear.Text = "";
                }
            }
        }
        /// <summary>
        /// Setting Handled to true rejects the typed text whenever it contains any non-digit
        /// character. The month and year handlers below apply the same rule.
        /// </summary>
        private void TbxDay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        private void TbxMonth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        private void TbxYear_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Moves focus on once the day reaches two characters. The month box does the same for the
        /// year.
        /// </summary>
        private void TbxDay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbxDay.Text.Length == 2)
            {
                tbxMonth.Focus();
            }
        }
        private void TbxMonth_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbxMonth.Text.Length == 2)
            {
                tbxYear.Focus();
            }
        }
        /// <summary>
        /// Advances past the control only when day and month are non-empty and the year has exactly
        /// four characters.
        /// </summary>
        private void TbxYear_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(tbxDay.Text) && !String.IsNullOrEmpty(tbxMonth.Text) && !String.IsNullOrEmpty(tbxYear.Text))
            {
                if (tbxYear.Text.Length == 4)
                {
                    Utils.GoToNextControl();
                }
            }
        }
        /// <summary>
        /// A CheckRange result of -1 replaces the day with "01", and 1 replaces it with "31". Any
        /// result other than -2 rebuilds DateString, so a day of 31 in a shorter month is later
        /// trimmed by SetDate.
        /// </summary>
        private void TbxDay_LostFocus(object sender, RoutedEventArgs e)
        {
            Int32 check = Utils.CheckRange(tbxDay.Text, 1, 31);
            switch (check)
            {
                case -1:
                    tbxDay.Text = "01";
                    break;
                case 1:
                    tbxDay.Text = "31";
                    break;
            }
            if (check != -2)
            {
                DateString = tbxYear.Text + "/" + tbxMonth.Text.PadLeft(2, '0') + "/" + tbxDay.Text.PadLeft(2, '0');
                SetDate();
            }
        }
        /// <summary>
        /// Same flow as the day handler, clamping the month to "01" or "12".
        /// </summary>
        private void TbxMonth_LostFocus(object sender, RoutedEventArgs e)
        {
            Int32 check = Utils.CheckRange(tbxMonth.Text, 1, 12);
            switch (check)
            {
                case -1:
                    tbxMonth.Text = "01";
                    break;
                case 1:
                    tbxMonth.Text = "12";
                    break;
            }
            if (check != -2)
            {
                DateString = tbxYear.Text + "/" + tbxMonth.Text.PadLeft(2, '0') + "/" + tbxDay.Text.PadLeft(2, '0');
                SetDate();
            }
        }
        /// <summary>
        /// Short years are completed with leading digits of the current Persian year. If the
        /// current year starts with "14", then "02" becomes "1402" and "5" becomes "14" plus its
        /// third digit plus "5". A three-digit entry such as "402" always becomes "1402". The
        /// expanded year is not written back here. It reaches tbxYear only when SetDate converts
        /// the rebuilt string and sets Date.
        /// </summary>
        private void TbxYear_LostFocus(object sender, RoutedEventArgs e)
        {
            String year = tbxYear.Text;
            if (year.Length == 3)
            {
                year = "1" + year;
            }
            else if (year.Length == 2)
            {
                year = PersianDate.GetYear(DateTime.Now).ToString().Substring(0, 2) + year;
            }
            else if (year.Length == 1)
            {
                year = PersianDate.GetYear(DateTime.Now).ToString().Substring(0, 3) + year;
            }
            // A CheckRange result of -1 substitutes the current Persian year, and 1 substitutes
            // 9999.
            Int32 check = Utils.CheckRange(year, 1300, 9999);
            switch (check)
            {
                case -1:
                    year = PersianDate.GetYear(DateTime.Now).ToString();
                    break;
                case 1:
                    year = "9999";
                    break;
            }
            if (check != -2)
            {
                DateString = year + "/" + tbxMonth.Text.PadLeft(2, '0') + "/" + tbxDay.Text.PadLeft(2, '0');
                SetDate();
            }
        }
        private void BtnCalendar_Click(object sender, RoutedEventArgs e)
        {
            // The popup calendar is seeded with the typed date only when all three boxes are
            // filled and hold a date the calendar can convert.
            if (!String.IsNullOrEmpty(tbxYear.Text) && !String.IsNullOrEmpty(tbxMonth.Text) && !String.IsNullOrEmpty(tbxDay.Text))
            {
                pd.Date = PersianDate.GetPersianDate(tbxYear.Text + "." + tbxMonth.Text + "." + tbxDay.Text, '.') ?? pd.Date;
            }
            // The popup is closed first and reopened only after the child, placement and size have
            // been set.
            popup.IsOpen = false;
            Point point = btnCalendar.TransformToAncestor(this).Transform(new Point(0, 0));
            popup.Child = pd;
            popup.PlacementTarget = sender as UIElement;
            popup.Placement = PlacementMode.Bottom;
            popup.PlacementRectangle = new System.Windows.Rect(point.X, point.Y, point.X + btnCalendar.ActualWidth, point.Y + btnCalendar.ActualHeight);
            popup.Width = 200;
            popup.Height = 200;
            // With StaysOpen false, WPF closes the popup when the user clicks outside it.
            popup.StaysOpen = false;
            popup.IsOpen = true;
        }
        private void SetName(String name)
        {
        }
        /// <summary>
        /// Copies the calendar's chosen date into the three boxes and closes the popup. It does not
        /// set DateString or Date directly.
        /// </summary>
        private void Pd_Click(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                PersianDatePickerOp pd = popup.Child as PersianDatePickerOp;
                tbxDay.Text = PersianDate.GetDay(pd.Date).ToString().PadLeft(2, '0');
                tbxMonth.Text = PersianDate.GetMonth(pd.Date).ToString().PadLeft(2, '0');
                tbxYear.Text = PersianDate.GetYear(pd.Date).ToString();
                popup.IsOpen = false;
            }
        }
        /// <summary>
        /// Splits DateString on '/' and, if there are three parts, parses year, month and day. If
        /// the day exceeds GetLastDayOfMonth, the string is rebuilt with the last day. For example,
        /// "1402/12/31" with a last day of 29 becomes "1402/12/29". Int32.Parse throws on an empty
        /// or non-numeric part, and the empty catch then leaves Date unchanged.
        /// </summary>
        private void SetDate()
        {
            try
            {
                String[] strDate = DateString.Split('/');
                if (strDate.Length == 3)
                {
                    Int32 nYear = Int32.Parse(strDate[0]);
                    Int32 nMonth = Int32.Parse(strDate[1]);
                    Int32 nDay = Int32.Parse(strDate[2]);
                    Int32 nLastDay = PersianDate.GetLastDayOfMonth(nYear, nMonth);
                    if (nDay > nLastDay)
                    {
                        DateString = strDate[0] + "/" + tbxMonth.Text.PadLeft(2, '0') + "/" + nLastDay.ToString().PadLeft(2, '0');
                    }
                    DateTime? d = PersianDate.GetPersianDate(DateString, '/');
                    if (d != null)
                        Date = d.Value;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Raises SelectedDateChange only when a handler is attached and all three boxes contain
        /// text. It does not check whether that text forms a valid date.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((SelectedDateChange != null) && (!String.IsNullOrEmpty(tbxDay.Text)) && (!String.IsNullOrEmpty(tbxMonth.Text)) && (!String.IsNullOrEmpty(tbxYear.Text)))
            {
                SelectedDateChange(this, null);
            }
        }

        /// <summary>
        /// Dims the whole control to half opacity while it is disabled.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                this.Opacity = 1;
            }
            else
            {
                this.Opacity = 0.5;
            }
        }

    }
}
