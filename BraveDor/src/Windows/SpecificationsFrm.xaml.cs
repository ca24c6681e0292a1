/*
 * Fills a details window with customer and license data from App.ActiveResult and lets Escape
 * close it. The constructor builds the XAML controls first, then queues the filling on the
 * dispatcher, so the text boxes are set after construction returns. If ActiveResult is null, every
 * box keeps its XAML default.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Globalization;
using BraveDor.Sources;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for SpecificationsFrm.xaml
    /// </summary>
    public partial class SpecificationsFrm : BelroroWindow
    {
        public SpecificationsFrm()
        {
            InitializeComponent();
            // Background priority runs this callback only after the dispatcher has handled
            // higher-priority work, so it runs after the constructor returns.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                if (App.ActiveResult != null)
                {
                    tbxComName.Text = App.ActiveResult.customerResult.CustomerName;
                    tbxComMobi.Text = App.ActiveResult.customerResult.Mobile;
                    tbxComPhon.Text = App.ActiveResult.customerResult.Tell;
                    tbxComCode.Text = App.ActiveResult.customerResult.CustomerID.ToString();
                    tbxComAddr.Text = App.ActiveResult.customerResult.Address;

                    //خدمات
                    var expiredate = DateTime.Parse(App.ActiveResult.headerSerialResult.ExpireDate, new CultureInfo("en-US", false).DateTimeFormat);
                    // ExpireDate is parsed with en-US date formats whatever the machine culture
                    // is. A date in the future is shown in the Persian calendar. A past date is
                    // replaced by a fixed message.
                    if (expiredate >= DateTime.Now)
                    {
                        tbxAppExpa.Text = BelroroUtils.PersianDate.MiladyToShamsi(expiredate);
                    }
                    else
                    {
                        tbxAppExpa.Text = "پشتیبانی ندارد";
                    }
                    // The serial is split on hyphens and only the first and fifth pieces are
                    // shown, so index 4 needs at least five pieces.
                    var serial = App.ActiveResult.headerSerialResult.Serial.Split('-');
                    tbxAppSeSt.Text = serial[0];
                    tbxAppSeEn.Text = serial[4];
                    tbxAppSeTy.Text = App.ActiveResult.headerSerialResult.VersionName;

                    //تعداد مجاز
                    tbxPerCoun.Text = App.ActiveResult.headerSerialResult.PersonalCount.ToString();
                    tbxPerUsCo.Text = App.ActiveResult.headerSerialResult.UserCount.ToString();
                    tbxPerGrCo.Text = App.ActiveResult.headerSerialResult.WorkingGroupCount.ToString();

                    //مشخشات دستگاه
                    tbxDevAnCo.Text = App.ActiveResult.headerSerialResult.AndroidCount.ToString();
                    tbxDevARCo.Text = App.ActiveResult.headerSerialResult.AndroidCountRegister.ToString();
                    tbxDevCoCo.Text = App.ActiveResult.headerSerialResult.ClientCount.ToString();
                    tbxDevCRCo.Text = App.ActiveResult.headerSerialResult.ClientCountRegister.ToString();

                    tbxDesc.Text = App.ActiveResult.headerSerialResult.description;
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is handled here, and it closes the window.
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
