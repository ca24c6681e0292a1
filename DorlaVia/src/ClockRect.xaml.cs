/*
 * A rectangular clock that shows the hour and minute as two digits, a separator that blinks each
 * second, and a weekday name from PersianDate.GetDay. A one-second DispatcherTimer is made in the
 * constructor but started only on Loaded and stopped on Unloaded. Any error while updating stops
 * and drops the timer, and the next Loaded builds a fresh one.
 */
using DorlaVia.Source;
using BelroroUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for ClockRect.xaml
    /// </summary>
    public partial class ClockRect : UserControl
    {
        public SolidColorBrush BackgroundColor
        {
            set
            {
                btnBorMain.Background = value;
            }

        }
        DispatcherTimer timer;
        /// <summary>
        /// Flips on every update, so the separator is shown on one tick and blank on the next.
        /// </summary>
        bool second = true;

        public ClockRect()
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
                // D2 pads to two digits, so 7 becomes "07".
                tbkHour.Text = DateTime.Now.Hour.ToString("D2");
                tbkMinute.Text = DateTime.Now.Minute.ToString("D2");
                if (second)
                    tbkPoint.Text = " : ";
                else
                    tbkPoint.Text = "";
                second = !second;
                // DayOfWeek runs from Sunday as 0 to Saturday as 6, and that index is passed to
                // GetDay.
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
            // Updates at once so the display is filled before the first tick a second later.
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
            // Hovering brings the text to full opacity, and leaving drops it back to 0.8.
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
