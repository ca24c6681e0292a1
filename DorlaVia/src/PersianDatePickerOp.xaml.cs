/*
 * A Persian-calendar date picker that shows one of three grids at a time: 42 day cells, 12 month
 * cells or a decade of 10 year cells. Every view reads and rewrites the Date dependency property,
 * and Reset redraws the day grid from it. The arrows step by a month, a year or a decade depending
 * on which grid is visible, and btnYearMonth cycles from days to months to years and back to days.
 * preday, premon and preyea remember the last highlighted cell in each grid so that it can be
 * cleared. Clicking a day sets Date and SelectedDate, raises SelectedDateChanged and then the
 * Click event.
 */
using DorlaVia.Source;
using BelroroUtils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for PersianDatePickerOp.xaml  
    /// </summary>
    public partial class PersianDatePickerOp : UserControl
    {
        /// <summary>
        /// Raised at the end of a day click, with the day button as sender. Attaching any handler
        /// also makes day clicks update the shared CurDate.
        /// </summary>
        public event RoutedEventHandler Click;   

        /// <summary>
        /// Date drives every view: navigation and month or year clicks rewrite it at midnight, and
        /// Reset takes its Persian year and month to lay out the day grid.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
        DependencyProperty.Register("Date", typeof(DateTime), typeof(PersianDatePickerOp),
        new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDatePropertyChanged)));

       /// <summary>
       /// Once true, it stays true. The callback also fires for the Date = CurDate in Loaded and
       /// for every navigation change that alters the value, so later Loaded events keep the
       /// current Date.
       /// </summary>
       bool IsSet = false;  
       /// <summary>
       /// Static, so every picker in the process that is given no date starts from the same date,
       /// the last date clicked.
       /// </summary>
       private static DateTime CurDate = DateTime.Now;

       /// <summary>
       /// Marks that a value has arrived through the property so that Loaded does not put in
       /// CurDate; null values are ignored.
       /// </summary>
       private static void OnDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
       {
           PersianDatePickerOp pPicker = d as PersianDatePickerOp;           
           if (e.NewValue != null)
           {
               pPicker.IsSet = true;            
               pPicker.SetCurrentValue(DateProperty, e.NewValue);
           }
       }

       /// <summary>
       /// Until a value is set it holds the time the type was first loaded.
       /// </summary>
       public DateTime Date
       {
           get
           {
               return (DateTime)GetValue(DateProperty);
           }
           set
           {
               SetValue(DateProperty, value);
           }
       }


       /// <summary>
       /// Registered under the name SelectedDateChanged with bubbling routing, so ancestors can
       /// handle it through AddHandler.
       /// </summary>
       public static readonly RoutedEvent DateChangedEvent = EventManager.RegisterRoutedEvent(
       "SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),      
       typeof(PersianDatePickerOp));       

        public event RoutedEventHandler SelectedDateChanged
        {
            add { AddHandler(DateChangedEvent, value); }
            remove { RemoveHandler(DateChangedEvent, value); }
        }

        /// <summary>
        /// The args carry no date, so handlers read Date from the source control.
        /// </summary>
        void OnSelectedDateChanged()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DateChangedEvent);
            RaiseEvent(newEventArgs);
        }
                
        /// <summary>
        /// 42 cells are six rows of seven. Reset treats every seventh index from 6 as the last
        /// column.
        /// </summary>
        Button[] days = new Button[42];
        Button[] years = new Button[10];
        Button[] months = new Button[12];
        /// <summary>
        /// All year, month and day arithmetic goes through this calendar, while Date itself stays
        /// an ordinary DateTime.
        /// </summary>
        private PersianCalendar pc = new PersianCalendar();
               
        public PersianDatePickerOp()
        {
            // Set before InitializeComponent, so the elements created there inherit this context
            // from the start.
            DataContext = ControlBrush.AppBrush;           
            
            this.InitializeComponent();
            // Reset and the day-click handler find a day's cell as day + firstCell - 1, so these
            // indices must run in the grid's reading order.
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

            // months[k] stands for month k + 1. The month-click handler relies on this when it
            // turns the found index into a month number.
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

            // years[k] is labelled with the decade start plus k, and the year-click handler reads
            // the year back from the label.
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A date set before Loaded, or picked before a reload, is kept; otherwise Date starts
            // as the shared CurDate.
            if (IsSet == false)
            {
                Date = CurDate;
            }
            // Every load starts on the day grid, whatever grid was showing before.
            griDays.Visibility = Visibility.Visible;
            griMonths.Visibility = Visibility.Hidden;
            griYears.Visibility = Visibility.Hidden;
            Reset();
        }

        /// <summary>
        /// A day is clamped to the new month's length. For example, the 31st of month 6 moves to
        /// the 30th of month 7, because month 7 has 30 days.
        /// </summary>
        private void btnNextMonth_Click(object sender, RoutedEventArgs e)
        {
            int d = pc.GetDayOfMonth(Date);
            int m = pc.GetMonth(Date);
            int y = pc.GetYear(Date);              

            if (griDays.Visibility == Visibility.Visible)
            {                
                m++;
                if (m == 13)
                {
                    m= 1;
                    y++;
                }
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }
                // The time of day is dropped, since the date is rebuilt at midnight.
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0); 
                Reset();
            }
            else if (griMonths.Visibility == Visibility.Visible)
            {
                // In month view only the year changes. The clamp matters for month 12, whose
                // length differs between leap and common years.
                y++;
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0); 
                // Only the caption is updated here, and the month highlight stays where it was.
                btnYearMonth.Content = y;
            }
            else
            {
                // In year view the arrow moves a decade. For example, 1403 becomes 1413, and the
                // buttons are relabelled 1410 to 1419.
                y = y + 10;
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0); 

                int yy = y / 10;
                yy *= 10;
                for (int i = 0; i < 10; i++)
                {
                    years[i].Content = yy++;
                }
            }
        }

        private void btnPreMonth_Click(object sender, RoutedEventArgs e)
        {
            int d = pc.GetDayOfMonth(Date);
            int m = pc.GetMonth(Date);
            int y = pc.GetYear(Date);              

            if (griDays.Visibility == Visibility.Visible)
            {
                // Going back from month 1 wraps to month 12 of the previous year.
                m--;
                if (m == 0)
                {
                    m = 12;
                    y--;
                }
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0); 
                Reset();
            }
            else if (griMonths.Visibility == Visibility.Visible)
            {
                y--;
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0); 
                btnYearMonth.Content = y;
            }            
            else
            {
                // Mirrors the next-decade branch. For example, 1403 becomes 1393, and the labels
                // become 1390 to 1399.
                y = y - 10;
                int dm = pc.GetDaysInMonth(y, m);
                if (d > dm)
                {
                    d = dm;
                }                
                Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0);
                int yy = y / 10;
                yy *= 10;
                for (int i = 0; i < 10; i++)
                {
                    years[i].Content = yy++;
                }
            }
        }

        private void btnYearMonth_Click(object sender, RoutedEventArgs e)
        {
            if (griDays.Visibility == Visibility.Visible)
            {                
                // Zero-based index into months. The old highlight at premon is cleared before the
                // current month is marked.
                int m = pc.GetMonth(Date) - 1;                
                months[premon].Foreground = Brushes.White;
                months[premon].Background = Brushes.Transparent;
                months[m].Foreground = Brushes.WhiteSmoke;
                months[m].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
                premon = m;
                btnYearMonth.Content = pc.GetYear(Date).ToString();
                
                griDays.Visibility = Visibility.Hidden;
                griMonths.Visibility = Visibility.Visible;
            }
            else if (griMonths.Visibility == Visibility.Visible)
            {                                
               // The decade start is found by integer division. For y = 1403, yFirst is 1400, yDif
               // is 3, the labels run 1400 to 1409 and index 3 is highlighted.
               int y = pc.GetYear(Date);
               int yFirst = y / 10;
               yFirst *= 10;               
               int yDif = y - yFirst;
               for (int i = 0; i < 10; i++)
               {
                   years[i].Content = yFirst++;
               }
               
               years[preyea].Foreground = Brushes.White;
               years[preyea].Background = Brushes.Transparent;
               years[yDif].Foreground = Brushes.WhiteSmoke;
               years[yDif].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));               
               preyea = yDif;
               
               btnYearMonth.IsEnabled = true;
               // Year view shows a fixed caption instead of a year.
               btnYearMonth.Content = "سال";                                             
               griMonths.Visibility = Visibility.Hidden;
               griYears.Visibility = Visibility.Visible;               
            }
            else
            {
                // Leaving year view without picking a year returns to the days of whatever Date
                // the decade arrows left.
                griYears.Visibility = Visibility.Hidden;
                griDays.Visibility = Visibility.Visible;                
                Reset();
            }
        }


        /// <summary>
        /// Repaints all 42 day cells for Date's month: disabled grey cells for the previous month,
        /// enabled cells for this month and disabled cells for the next one. It then marks today,
        /// the selected day and the last column.
        /// </summary>
        public void Reset()
        {              
            int mon = pc.GetMonth(Date);
            int year = pc.GetYear(Date);

            btnYearMonth.Content = PersianDate.GetMonth(mon) + " " + year.ToString();            
            DateTime firstDay = pc.ToDateTime(year, mon, 1, 0, 0, 0, 0);

            int prevMonth = mon - 1;
            int prevYear = year;
            if (prevMonth == 0)
            {
                prevMonth = 12;
                prevYear--;
            }
           
            // The previous month's length seeds the countdown for the leading cells.
            int prevDay = pc.GetDaysInMonth(prevYear, prevMonth);

            // Cell index of the first of the month within a row, so day n always sits in cell n +
            // firstCell - 1.
            int firstCell = PersianDate.GetDayNo((int)pc.GetDayOfWeek(firstDay));
            int DaysInMonth = pc.GetDaysInMonth(year, mon);
            // Undoes the selection styling at preday before the cells are relabelled.
            days[preday].Foreground = Brushes.White;
            days[preday].Background = Brushes.Transparent;
            days[preday].BorderBrush = Brushes.Transparent;

            // Leading cells show the previous month's last days counting down from its length, so
            // cell firstCell-1 holds that month's final day and cell 0 holds the earliest one.
            for (int i = firstCell - 1; i >= 0; i--)
            {
                days[i].IsEnabled = false;
                days[i].Content = prevDay;
                days[i].Foreground = Brushes.LightGray;
                days[i].Background = Brushes.Transparent;
                prevDay--;
            }
            // For example, with firstCell 3 and 31 days, endCell is 34: cells 3 to 33 hold 1 to
            // 31, and cells 34 to 41 hold the next month's 1 to 8.
            int endCell = firstCell + DaysInMonth;
            for (int i = firstCell; i < endCell; i++)
            {
                days[i].IsEnabled = true;
                days[i].Content = (i + 1 - firstCell);
                days[i].Foreground = Brushes.White;
                days[i].Background = Brushes.Transparent;
            }
            for (int i = endCell; i < 42; i++)
            {
                days[i].IsEnabled = false;
                days[i].Content = (i + 1 - endCell);
                days[i].Foreground = Brushes.LightGray;
                days[i].Background = Brushes.Transparent;
            }

            int dayNow = PersianDate.GetDay(DateTime.Now);
            int monthNow = PersianDate.GetMonth(DateTime.Now);
            int yearNow = PersianDate.GetYear(DateTime.Now);

            // Today is highlighted only while its own month and year are displayed.
            if (mon == monthNow && year == yearNow)
            {
                // Today's cell index uses the same offset as the other days; with firstCell 3 and
                // today the 5th, the index is 7.
                int i = dayNow + firstCell - 1;
                days[i].Foreground = Brushes.WhiteSmoke;
                days[i].Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
            }

            // SelectedDate stays at DateTime.MinValue until a day is clicked. That value is
            // earlier than the calendar's MinSupportedDateTime, so this test also keeps pc.GetYear
            // from throwing on it.
            if (SelectedDate >= pc.MinSupportedDateTime && pc.GetYear(SelectedDate) == year)
            {
                if (pc.GetMonth(SelectedDate) == mon)
                {
                    int i = pc.GetDayOfMonth(SelectedDate) + firstCell - 1;
                    days[i].BorderBrush = Brushes.OrangeRed;
                }
            }
           

            // Covers cells 6, 13, up to 41, which are the last column. Only enabled current-month
            // cells are recoloured, and because this runs after today's highlight, it overrides
            // that highlight in this column.
            for (int i = 6; i < 42; i += 7)
            {
                if (days[i].IsEnabled == true)
                {
                    days[i].Foreground = Brushes.WhiteSmoke;
                    days[i].Background = Brushes.IndianRed;
                }
            }
            // Focus ends on the previous-month arrow after each redraw.
            btnPreMonth.Focus();
        }       
        
        /// <summary>
        /// Handles the month cells: the clicked button is found by searching months for the sender.
        /// </summary>
        private void btnM01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.Foreground = Brushes.WhiteSmoke;
            btn.Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));
            
            int m = 0;
            for (m = 0; m < 12; ++m)
            {
                if (months[m] == btn)
                {
                    break;
                }   
            }
            months[premon].Foreground = Brushes.White;
            months[premon].Background = Brushes.Transparent;
            // premon keeps the zero-based index, while m becomes the month number. For example,
            // the third button gives premon 2 and m 3.
            premon = m++;

            int d = pc.GetDayOfMonth(Date);
            int y = pc.GetYear(Date);
            // The day is clamped to the chosen month. For example, the 31st becomes the 30th when
            // month 8 is picked.
            int dm = pc.GetDaysInMonth(y, m);  
          
            if (d > dm)
            {
                d = dm;
            }
            Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0);     

            // Picking a month returns to the day grid, which is redrawn for the new Date.
            griDays.Visibility = Visibility.Visible;
            griMonths.Visibility = Visibility.Hidden;
            Reset();
        }

        /// <summary>
        /// Handles the year cells: the clicked button is found by its position in years.
        /// </summary>
        private void btnY01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.Foreground = Brushes.WhiteSmoke;
            btn.Background = new SolidColorBrush(Color.FromArgb(255, 120, 180, 0));

            int y = 0;
            for (y = 0; y < years.Length; ++y)
            {
                if (years[y] == btn)
                {
                    break;
                }                
            }
            years[preyea].Foreground = Brushes.White;
            years[preyea].Background = Brushes.Transparent;
            preyea = y;

            // y is reused: it turns from the button's index into the year shown on its label.
            y = Convert.ToInt32(years[y].Content);

            int d = pc.GetDayOfMonth(Date);
            int m = pc.GetMonth(Date);
            int dm = pc.GetDaysInMonth(y, m);
            if (d > dm)
            {
                d = dm;
            }
            Date = pc.ToDateTime(y, m, d, 0, 0, 0, 0);  

            griDays.Visibility = Visibility.Visible;
            griYears.Visibility = Visibility.Hidden;
            Reset();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void btn01_MouseEnter(object sender, MouseEventArgs e)
        {         
        }      

        private void btn01_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {           
        }

        private void btn01_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }                       

        private void popComment_Opened(object sender, EventArgs e)
        {
            tbxComment.Focus();
        }

        /// <summary>
        /// Ctrl+Enter in the comment box calls btnSave_Click directly with null sender and args;
        /// its body uses neither.
        /// </summary>
        private void tbxComment_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Return)
            {
                btnSave_Click(null, null);
            }
        }

        /// <summary>
        /// Zero-pads the month and day but not the year. For example, (1403, 7, 5) gives
        /// "1403/07/05".
        /// </summary>
        string GetDueDate(int y, int m, int d)
        {
            return y.ToString() + @"/" + m.ToString("D2") + @"/" + d.ToString("D2");
        }        

        /// <summary>
        /// Indices of the last highlighted day, month and year cells. All start at 0.
        /// </summary>
        int preday = 0;
        int premon = 0;
        int preyea = 0;
        private DateTime SelectedDate;

        /// <summary>
        /// Handles the day cells. Reset disables the other months' cells, so the label read here is
        /// a day of Date's month.
        /// </summary>
        private void btn01_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int day = Convert.ToInt32(btn.Content);
            int mon = pc.GetMonth(Date);
            int year = pc.GetYear(Date);

            Date = pc.ToDateTime(year, mon, day, 0, 0, 0, 0);
            SelectedDate = Date;
            days[preday].BorderBrush = Brushes.Transparent;
            btn.BorderBrush = Brushes.OrangeRed;           
        
            // Recomputes firstCell as Reset does, so preday becomes the cell index. With firstCell
            // 3 and day 5, preday is 7.
            DateTime firstDay = pc.ToDateTime(year, mon, 1, 0, 0, 0, 0);
            int firstCell = PersianDate.GetDayNo((int)pc.GetDayOfWeek(firstDay));

            preday = day + firstCell - 1;
            // SelectedDateChanged is raised before the Click handlers run.
            OnSelectedDateChanged();

            // CurDate is static and shared by all instances; it changes only when a Click handler
            // is attached, and Loaded starts a picker with no date from it.
            if (Click != null)
            {
                CurDate = Date;
                Click(sender, e);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
