/*
 * Shows the current hour, minute and weekday name, refreshed once a second by a DispatcherTimer,
 * with a separator that blinks. The constructor creates the timer without starting it; loading
 * starts it and unloading stops it. A failed update stops and discards the timer, and the next
 * load builds a new one. Hovering raises the text from half to full opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelroroUtils;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for Clock.xaml
    /// </summary>
    public partial class Clock : UserControl
    {
        private DispatcherTimer timer;
        bool second = true;
        public Clock()
        {
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();

            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 1);
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            UpdateTime();
        }

        void UpdateTime()
        {
            try
            {
                tbkHour.Text = DateTime.Now.Hour.ToString("D2");
                tbkMinute.Text = DateTime.Now.Minute.ToString("D2");
                // The flag flips on every tick, so the separator is shown for one second and blank
                // for the next.
                if (second)
                {
                    tbkPoint.Text = " : ";
                }
                else
                {
                    tbkPoint.Text = "";
                }
                second = !second;

                // DayOfWeek counts from Sunday as 0, and that number is passed to
                // PersianDate.GetDay as it is.
                tbkDay.Text = PersianDate.GetDay((int)DateTime.Now.DayOfWeek);
            }
            catch (Exception ex)
            {
                if (timer != null)
                {
                    timer.Stop();
                }
                timer = null;
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Updating first fills the display at once instead of after the first tick. If this
            // update fails, timer is already null, so the else branch builds and starts a fresh
            // one.
            UpdateTime();
            if (timer != null)
            {
                timer.Start();
            }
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

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            tbkDay.Opacity = 1;
            tbkHour.Opacity = 1;
            tbkPoint.Opacity = 1;
            tbkMinute.Opacity = 1;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            tbkDay.Opacity = 0.5;
            tbkHour.Opacity = 0.5;
            tbkPoint.Opacity = 0.5;
            tbkMinute.Opacity = 0.5;
        }
    }
}
