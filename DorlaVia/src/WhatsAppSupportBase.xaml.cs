/*
 * A second support panel that works the same way: it binds to the shared application brush, and
 * its button launches the same WhatsApp redirect web address.
 */
using DorlaVia.Source;
using System.Windows;
using System.Windows.Controls;

namespace DorlaVia
{
    public partial class WhatsAppSupportBase : UserControl
    {
        public WhatsAppSupportBase()
        {
            // The data context is assigned ahead of InitializeComponent so that XAML bindings see
            // the brush object from the start.
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void BtnWhatsApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from starting the process is swallowed, so a failed launch leaves
                // no message.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://wppredirect.tk/go/?p=+15550100000&m="));
            }
            catch { }
        }
    }
}
