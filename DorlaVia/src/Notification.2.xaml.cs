/*
 * Shows one message in a window that fades in over one second and, given a positive time, closes
 * itself on a timer. Each close becomes a half-second fade-out before the window truly closes,
 * after which NotificationClosed reports the ID set by SetID, or -1 if none was set.
 */
using DorlaVia.Source;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for Notification.xaml
    /// </summary>
    public partial class Notification : Window
    {
        private DispatcherTimer timer;
        private int ID = -1;

        public event Action<int> NotificationClosed;

        public Notification()
        {
            DataContext = ControlBrush.AppBrush;

            this.InitializeComponent();

            timer = new DispatcherTimer();
            timer.Tick += CloseTimer;
            ShowInTaskbar = false;
        }

        public void SetID(int id)
        {
            this.ID = id;
        }

        private void CloseTimer(object sender, EventArgs e)
        {
            Close();
        }

        public void Show(string message, int displaytime = 0)
        {
            if (displaytime > 0)
            {
                // The value is in milliseconds, so 3000 gives three seconds. Zero or less starts
                // no timer, so the window stays until it is closed.
                timer.Interval = new TimeSpan(0, 0, 0, 0, displaytime);
                timer.Start();
            }
            // Starting at 0 before the base Window.Show keeps the window invisible until the
            // fade-in runs.
            Opacity = 0;
            tbkMessage.Text = message;
            Show();

            DoubleAnimation fadeIn = new DoubleAnimation(1, TimeSpan.FromMilliseconds(1000));
            this.BeginAnimation(UIElement.OpacityProperty, fadeIn);
        }

        public void CloseNotification()
        {
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Removing the handler first lets the Close in the fade-out's Completed callback go
            // through instead of being cancelled again.
            Closing -= Window_Closing;
            e.Cancel = true;
            DoubleAnimation fadeout = new DoubleAnimation(0, TimeSpan.FromMilliseconds(500));
            fadeout.Completed += (s, _) => Close();
            this.BeginAnimation(UIElement.OpacityProperty, fadeout);
        }

        public void SetMessage(string msg)
        {
            tbkMessage.Text = msg;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            NotificationClosed?.Invoke(ID);
        }
    }
}
