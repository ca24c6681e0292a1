/*
 * Shows one Persian calendar year as twelve month grids and lets the user switch single days
 * between holiday and normal. The starting year is set after construction, on a background
 * dispatcher pass, to the current Persian year. UpdateDate then loads that year's holiday rows and
 * gives every grid the same list plus the first day of its own month, and the year buttons move
 * curYear by one and call it again. A click on a day in any grid goes through a handler that
 * supplies only the month number, and SetHoliday then inserts or deletes the database row for that
 * date.
 */
using System;
using System.Collections.Generic;
using BelroroUtils;
using BraveDor.Model;
using Controls = System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using BraveDor.Sources;
using System.Globalization;
using BraveDor.Controls;
using System.Windows.Threading;
using Action = System.Action;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for CalendarFrm.xaml
    /// </summary>
    public partial class CalendarFrm : BelroroWindow
    {
        /// <summary>
        /// Persian year on display; every grid date and every database read or write is keyed by
        /// it.
        /// </summary>
        int curYear;
        /// <summary>
        /// Holiday rows for curYear, replaced on each UpdateDate and shared by reference with all
        /// twelve grids.
        /// </summary>
        List<Calendar_Tbl> calList;
        

        public CalendarFrm()
        {
            InitializeComponent();
            // SetHoliday expects the sender of each of these clicks to be a Button whose content
            // is the day number.
            mp01.Click += Mp01_Click;
            mp02.Click += Mp02_Click;
            mp03.Click += Mp03_Click;
            mp04.Click += Mp04_Click;
            mp05.Click += Mp05_Click;
            mp06.Click += Mp06_Click;
            mp07.Click += Mp07_Click;
            mp08.Click += Mp08_Click;
            mp09.Click += Mp09_Click;
            mp10.Click += Mp10_Click;
            mp11.Click += Mp11_Click;
            mp12.Click += Mp12_Click;

            // Runs at Background priority so the year loads only after the window is built, and
            // any failure goes to ErrorHandler instead of leaving the dispatcher callback.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    curYear = PersianDate.GetYear(DateTime.Now);
                    UpdateDate();
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }));
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window, the same as the cancel button.
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnNextYear_Click(object sender, RoutedEventArgs e)
        {
            // curYear has no bound, so a year outside PersianCalendar's range makes UpdateDate
            // throw.
            curYear++;
            UpdateDate();
        }

        private void BtnPreYear_Click(object sender, RoutedEventArgs e)
        {
            curYear--;
            UpdateDate();
        }

        void UpdateDate()
        {
            // The heading is a fixed label followed by the year number.
            tbkYear.Text = "سال " + curYear.ToString();
            // Holidays are set on every grid before its Date, so each grid already has the new
            // year's list when its month changes.
            calList = Calendar_Tbl.SelectByYear(curYear);

            PersianCalendar pc = new PersianCalendar();
            mp01.Holidays = calList;
            mp02.Holidays = calList;
            mp03.Holidays = calList;
            mp04.Holidays = calList;
            mp05.Holidays = calList;
            mp06.Holidays = calList;
            mp07.Holidays = calList;
            mp08.Holidays = calList;
            mp09.Holidays = calList;
            mp10.Holidays = calList;
            mp11.Holidays = calList;
            mp12.Holidays = calList;

            // Each grid gets the first day of its Persian month, e.g. curYear 1402 with month 7
            // gives Mehr 1 of 1402 as a DateTime. PersianCalendar.ToDateTime throws if curYear
            // leaves its supported range.
            mp01.Date = pc.ToDateTime(curYear, 1, 1, 0, 0, 0, 0);
            mp02.Date = pc.ToDateTime(curYear, 2, 1, 0, 0, 0, 0);
            mp03.Date = pc.ToDateTime(curYear, 3, 1, 0, 0, 0, 0);
            mp04.Date = pc.ToDateTime(curYear, 4, 1, 0, 0, 0, 0);
            mp05.Date = pc.ToDateTime(curYear, 5, 1, 0, 0, 0, 0);
            mp06.Date = pc.ToDateTime(curYear, 6, 1, 0, 0, 0, 0);
            mp07.Date = pc.ToDateTime(curYear, 7, 1, 0, 0, 0, 0);
            mp08.Date = pc.ToDateTime(curYear, 8, 1, 0, 0, 0, 0);
            mp09.Date = pc.ToDateTime(curYear, 9, 1, 0, 0, 0, 0);
            mp10.Date = pc.ToDateTime(curYear, 10, 1, 0, 0, 0, 0);
            mp11.Date = pc.ToDateTime(curYear, 11, 1, 0, 0, 0, 0);
            mp12.Date = pc.ToDateTime(curYear, 12, 1, 0, 0, 0, 0);
        }

        void SetHoliday(object sender, int m)
        {
            // The day is read from the button text, for example "15" gives 15; a sender that is
            // not a Button, or text that is not a number, throws here.
            var day = int.Parse((sender as System.Windows.Controls.Button).Content.ToString());
            // Reads the database again rather than calList, so a toggle sees rows added since the
            // year was loaded.
            var dayList = Calendar_Tbl.SelectByDate(curYear, m, day);
            // Works as a toggle: with no row for the date one is inserted, otherwise only the
            // first matching row is deleted. The grids are not reloaded here.
            if (dayList == null || dayList.Count == 0)
                Calendar_Tbl.Insert(new Calendar_Tbl() { DYear = curYear, DMonth = m, DDay = day });
            else
                Calendar_Tbl.Delete(dayList[0].ID);
        }

        /// <summary>
        /// Each month handler only fixes the month number, 1 to 12, that SetHoliday uses with
        /// curYear and the clicked day.
        /// </summary>
        private void Mp12_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 12);
        }

        private void Mp11_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 11);
        }

        private void Mp10_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 10);
        }

        private void Mp09_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 9);
        }

        private void Mp08_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 8);
        }

        private void Mp07_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 7);
        }

        private void Mp06_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 6);
        }

        private void Mp05_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 5);
        }

        private void Mp04_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 4);
        }

        private void Mp03_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 3);
        }

        private void Mp02_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 2);
        }

        private void Mp01_Click(object sender, RoutedEventArgs e)
        {
            SetHoliday(sender, 1);
        }
        
    }
}
