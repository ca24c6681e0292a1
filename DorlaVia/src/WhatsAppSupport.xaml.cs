/*
 * A support panel that binds to the shared application brush and, when its button is clicked,
 * opens a fixed WhatsApp redirect web address in the system's default handler.
 */
using DorlaVia.Source;
using System.Windows;
using System.Windows.Controls;

namespace DorlaVia
{
    public partial class WhatsAppSupport : UserControl
    {
        public WhatsAppSupport()
        {
            // This is set before InitializeComponent so that bindings declared in XAML resolve
            // against the shared brush when they are first built.
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void BtnWhatsApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the launch fails, the catch discards the error and the click does nothing
                // visible.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://wppredirect.tk/go/?p=+15550100000&m="));
            }
            catch { }
        }
    }
}
