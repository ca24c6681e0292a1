/*
 * Offers a menu of device types whose buttons each open a matching connection dialog. When the
 * window loads, each button is disabled if the active result's menu list does not contain that
 * device's key. Pressing Escape closes the window.
 */
using BraveDor.Sources;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Логика взаимодействия для ZenlazaListFrm.xaml
    /// </summary>
    public partial class ZenlazaListFrm : BelroroWindow
    {
        public ZenlazaListFrm()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is acted on. Other keys are not marked handled, so they continue to
            // their normal targets.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void BtnZK_Click(object sender, RoutedEventArgs e)
        {
            // Making this window the owner ties the dialog to it. ShowDialog blocks this handler
            // until the dialog closes, so this window can open only one connection dialog at a
            // time.
            new ConnectToZKFrm() { Owner = this }.ShowDialog();
        }

        private void BtnFK_Click(object sender, RoutedEventArgs e)
        {
            new ConnectToFKFrm() { Owner = this }.ShowDialog();
        }

        private void BtnTimax_Click(object sender, RoutedEventArgs e)
        {
            new ConnectToVTimaxFrm() { Owner = this }.ShowDialog();
        }

        private void BtnFingerPrint_Click(object sender, RoutedEventArgs e)
        {
            new ConnectToVFPFrm() { Owner = this }.ShowDialog();
        }

        private void BtnFace_Click(object sender, RoutedEventArgs e)
        {
            new ConnectToVFDFrm() { Owner = this }.ShowDialog();
        }

        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The checks only ever disable buttons. For example, if MenuList holds only
            // "FK_Device", then btnFK is the only button not disabled here.
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("ZK_Device"))
            {
                btnZK.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("FK_Device"))
            {
                btnFK.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_Timax_Device"))
            {
                btnTimax.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FP_Device"))
            {
                btnFingerPrint.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FD_Device"))
            {
                btnFace.IsEnabled = false;
            }
        }
    }
}
