/*
 * Menu that opens one device connection window per button, each as a modal dialog owned by this
 * menu. On load, each button stays enabled only when App.ActiveResult.headerSerialResult.MenuList
 * contains that button's key, so a device without its key cannot be opened from here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BraveDor.Sources;
using BelroroUtils;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Interaction logic for ZenlazaListFrm.xaml
    /// </summary>
    public partial class ZenlazaListFrm
    {
        public ZenlazaListFrm()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the menu; any open child dialog must close first, since ShowDialog
            // blocks.
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnZK_Click(object sender, RoutedEventArgs e)
        {
            var pageFrm = new ConnectToZKFrm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }

        private void BtnFK_Click(object sender, RoutedEventArgs e)
        {
            var pageFrm = new ConnectToFKFrm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }
        private void BtnTimax_Click(object sender, RoutedEventArgs e)
        {
            var pageFrm = new ConnectToVTimaxFrm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }
        private void BtnFingerPrint_Click(object sender, RoutedEventArgs e)
        {
            var pageFrm = new ConnectToVFPFrm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }
        private void BtnFace_Click(object sender, RoutedEventArgs e)
        {
            var pageFrm = new ConnectToVFDFrm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }

        private void btnFR602_Click(object sender, RoutedEventArgs e)
        {
            // Setting Owner lets the FR602 window's CenterOwner startup placement center it over
            // this menu; ShowDialog blocks until it closes.
            var pageFrm = new ConnectToZenlazaFR602Frm();
            pageFrm.Owner = this;
            pageFrm.ShowDialog();
        }

        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Each key is looked up with Contains; a missing key disables only its own button, and
            // the others are left as they are.
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("ZK_Device")) btnZK.IsEnabled = false;

            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("FK_Device")) btnFK.IsEnabled = false;

            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_Timax_Device")) btnTimax.IsEnabled = false;

            if(!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FP_Device")) btnFingerPrint.IsEnabled = false;

            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FD_Device")) btnFace.IsEnabled = false;

            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FD_Device")) btnFace.IsEnabled = false;

            // The FR602 button is gated by the Zenlaza_T304F_Device key.
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_T304F_Device")) btnFR602.IsEnabled = false;
        }
    }
}
