/*
 * A borderless pop-up window that fades in over one second and can close itself after a given
 * number of milliseconds. Every close, whether from the timer, the button or code, first fades out
 * over half a second and only then really closes. When it closes, it reports the slot number given
 * through SetID via NotificationClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DorlaVia.Source;
using System.Windows.Threading;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for Notification.xaml
    /// </summary>
    public partial class Notification : Window
    {
        public event Action<int> NotificationClosed;

        /// <summary>
        /// Stays -1 until SetID is called; that value is what NotificationClosed passes on.
        /// </summary>
        private int ID = -1;

        DispatcherTimer timer;

        public Notification()
        {
            this.DataContext = ControlBrush.AppBrush;

            InitializeComponent();

            timer = new DispatcherTimer();
            timer.Tick += CloseTimer;

            ShowInTaskbar = false;
        }

        public void SetID(int id)
        {
            ID = id;
        }

        void CloseTimer(object sender, EventArgs e)
        {
            Close();
        }

        public void Show(string message, int displaytime = 0)
        {
            // displaytime is in milliseconds, and zero or less means the window stays until closed
            // by hand or by code. Example: 3000 closes it about three seconds after showing.
            if (displaytime > 0) { timer.Interval = new TimeSpan(0, 0, 0, 0, displaytime); timer.Start(); }

            this.Opacity = 0;
            tbkMessage.Text = message;
            base.Show();
            
            DoubleAnimation da = new DoubleAnimation(1, TimeSpan.FromMilliseconds(1000));
            this.BeginAnimation(Window.OpacityProperty, da);
        }

        public void CloseNotification()
        {
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The first close request unhooks this handler, cancels the close and starts the fade-out.
        /// When the fade completes, Close runs again and, with the handler gone, really closes and
        /// fires Closed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Closing -= Window_Closing;

            e.Cancel = true;

            DoubleAnimation da = new DoubleAnimation(0, TimeSpan.FromMilliseconds(500));
            da.Completed += (object s, EventArgs _) => Close();
            this.BeginAnimation(Window.OpacityProperty, da);
        }

        public void SetMessage(string msg)
        {
            this.tbkMessage.Text = msg;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            NotificationClosed?.Invoke(this.ID);
        }
    }
}
