/*
 * Shows the current hour and minute as two digits, a blinking separator and the weekday name
 * returned by PersianDate.GetDay, refreshed once a second by a DispatcherTimer. The timer is
 * created in the constructor, started on Loaded and stopped on Unloaded. If an update throws, the
 * timer is stopped and set to null and the error is passed to ErrorHandler.ErrorHandle; the next
 * Loaded then creates a new timer.
 */
using DorlaVia.Source;
using BelroroUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for ClockBase.xaml
    /// </summary>
    public partial class ClockBase : UserControl
    {
        DispatcherTimer timer;
        /// <summary>
        /// Toggled on each update, giving " : " on one tick and empty text on the next.
        /// </summary>
        bool second = true;

        public ClockBase()
        {
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 1);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateTime();
        }
        private void UpdateTime()
        {
            try
            {
                // Hour 9 and minute 5 display as "09" and "05".
                tbkHour.Text = DateTime.Now.Hour.ToString("D2");
                tbkMinute.Text = DateTime.Now.Minute.ToString("D2");
                if (second)
                    tbkPoint.Text = " : ";
                else
                    tbkPoint.Text = "";
                second = !second;
                // The cast gives 0 for Sunday through 6 for Saturday.
                tbkDay.Text = PersianDate.GetDay((int)DateTime.Now.DayOfWeek);
            }
            catch (Exception ex)
            {
                if (timer != null)
                    timer.Stop();
                timer = null;
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the text immediately rather than waiting a second for the first tick.
            UpdateTime();
            if (timer != null)
                timer.Start();
            else
            {
                timer = new DispatcherTimer();
                timer.Tick += Timer_Tick;
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Start();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer?.Stop();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            tbkDay.Opacity = 1;
            tbkHour.Opacity = 1;
            tbkPoint.Opacity = 1;
            tbkMinute.Opacity = 1;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            tbkDay.Opacity = .8;
            tbkHour.Opacity = .8;
            tbkPoint.Opacity = .8;
            tbkMinute.Opacity = .8;
        }
    }
}
