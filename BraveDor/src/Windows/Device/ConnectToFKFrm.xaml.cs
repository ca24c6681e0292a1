/*
 * Connects to an FK-type fingerprint clock through FKClass.FingerPrint, passes a chosen text-file
 * path to that object's ReadAllData, and then opens OpenFileFrm on the same path with the selected
 * date range. Saved devices fill a combo box, and picking one copies its number, IP, password and
 * port into the text boxes that the connect handler reads. A connect that returns 1 sets the
 * connected flag and enables the settings group and disconnect button. Disconnect clears them
 * again and runs from the disconnect button and on window closing. Get Info goes through the
 * FingerPrintclass instance that a connect attempt created, so a connect has to come first.
 */
using DorlaVia;
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BraveDor.Windows.Device
{
    public partial class ConnectToFKFrm : BelroroWindow
    {
        /// <summary>
        /// Export path, overwritten from the address box each time Get Info runs with a non-empty
        /// path.
        /// </summary>
        public string FileName { get; set; }

        public int MachineNumber { get; set; }

        /// <summary>
        /// Device number sent to ConnectToDevice. It starts at 1 and is replaced on every connect
        /// attempt, where an empty number box also gives 1.
        /// </summary>
        int iMachineNumber = 1;

        List<Device_Tbl> DeviceList;
        /// <summary>
        /// True only between a connect that returned 1 and the next Disconnect.
        /// </summary>
        bool connected = false;
        /// <summary>
        /// A new instance is created on every connect attempt, even one that fails, and Get Info
        /// uses whichever instance was created last.
        /// </summary>
        public FKClass.FingerPrint FingerPrintclass
        {
            get; 
            internal set;

        }

        public ConnectToFKFrm()
        {
            InitializeComponent();
            // Loads saved devices after the window shows. Only FK devices are listed for this
            // clock kind.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try 
                {
                DeviceList = Device_Tbl.SelectAll();
                cbxDev.ItemsSource = DeviceList.Where(r => r.DType == (int)DType.FK).ToList();
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandle(ex);
                }
            }));
        }

        /// <summary>
        /// Disconnect acts only while connected, so closing a window that never connected shows no
        /// message.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Disconnect();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A null selection leaves the boxes unchanged. A chosen device overwrites all four boxes,
        /// including any values the user typed.
        /// </summary>
        private void CbxDev_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var dev = cbxDev.SelectedItem as Device_Tbl;

            if (dev != null)
            {
                tbxDevNo.Text = dev.DNumber.ToString();
                tbxDevIP.Text = dev.IP;
                tbxDevPass.Text = dev.Pass;
                tbxDevPort.Text = dev.Port.ToString();
            }
        }

        /// <summary>
        /// Only the IP box is required. The status text and wait cursor are set before the connect
        /// call, which runs on the UI thread.
        /// </summary>
        private void BtnConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbxDevIP.Text))
            {
                new PersianMessageBox().Show("لطفا آی پی مورد نظر را وارد نمایید", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);
                return;
            }

            tbkStatus.Text = "در حال اتصال ... لطفا منتظر بمانید";

            Utils.UpdateUI();
            this.Cursor = Cursors.Wait;
            try
            {
                // An empty or non-numeric port throws here, and the catch reports a connection
                // error, as does a non-numeric number. Empty number and password boxes send 1 and "0".
                int port = int.Parse(tbxDevPort.Text);
                iMachineNumber = string.IsNullOrEmpty(tbxDevNo.Text) ? 1 : int.Parse(tbxDevNo.Text);
                this.FingerPrintclass = new FKClass.FingerPrint();

                // A return of exactly 1 counts as connected. Every other value goes to the failure
                // branch, which disables settings and disconnect.
                int isConnect = this.FingerPrintclass.ConnectToDevice(tbxDevIP.Text, port, string.IsNullOrEmpty(tbxDevPass.Text) ? "0" : tbxDevPass.Text, iMachineNumber);

                this.Cursor = Cursors.Arrow;
                if (isConnect == 1)
                {
                    connected = true;
                    gbxSettings.IsEnabled = true;
                    tbkStatus.Text = "اتصال برقرار است";
                    new PersianMessageBox().Show("ارتباط با دستگاه برقرار می باشد.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Notification);
                    btnDisconnect.IsEnabled = true;
                }
                else
                {
                    long errorCode = 0;
                    connected = false;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;

                    this.FingerPrintclass.ReturnResultPrint(errorCode);
                    tbkStatus.Text = "اتصال با دستگاه با خطا مواجه شد";
                    new PersianMessageBox().Show("ارتباط با دستگاه برقرار نمی باشد \n لطفا از شبکه و موارد وارد شده در فیلدها مطمئن شوید." + "\n" + "کد خطا : " + errorCode.ToString(), "خطا", Button: PMBButtons.OK, Icon: PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                connected = false;
                this.Cursor = Cursors.Arrow;
                tbkStatus.Text = "خطا در اتصال با دستگاه!";
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام ارتباط با دستگاه خطا رخ داده است.");
            }
        }

        private void BtnDisconnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            tbkStatus.Text = "اتصال قطع شد";
            Disconnect();
        }

        /// <summary>
        /// Because the flag is cleared first, a second call, such as window closing after the
        /// disconnect button, does nothing and shows no second confirmation.
        /// </summary>
        private void Disconnect()
        {
            if (connected)
            {
                try
                {
                    connected = false;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    new PersianMessageBox().Show("قطع ارتباط با موفقیت انجام شد.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Notification);
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام قطع ارتباط با دستگاه خطا رخ داده است.");
                }
            }
        }

        /// <summary>
        /// The cursor is reset on each path before any dialog, so the wait cursor does not stay up
        /// while the modal OpenFileFrm is shown.
        /// </summary>
        private void BtnGetInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            if (!string.IsNullOrEmpty(tbxAddress.Text))
            {
                FileName = tbxAddress.Text;
                try
                {
                    FingerPrintclass.ReadAllData(FileName);

                    this.Cursor = Cursors.Arrow;
                    OpenFileFrm open = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                    open.ShowDialog();
                }
                catch (Exception ex)
                {
                    this.Cursor = Cursors.Arrow;
                    BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام دریافت اطلاعات خطا رخ داده است.");
                }
            }
            else
            {
                this.Cursor = Cursors.Arrow;
                new PersianMessageBox().Show("لطفا مسیر فایل مورد نظر را مشخص کنید.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);
            }
        }

        /// <summary>
        /// Only chooses a path: SaveFileDialog creates no file, and the chosen name goes into the
        /// address box that Get Info reads.
        /// </summary>
        private void BtnBrows_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var mySave = new System.Windows.Forms.SaveFileDialog();
                mySave.DefaultExt = ".txt";
                mySave.Filter = "Text documents (.txt)|*.txt";
                if (mySave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.tbxAddress.Text = mySave.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل با موفقیت انجام نشد.");
            }
        }

        /// <summary>
        /// The end date is filled only while it is empty, so a date the user set is kept. For
        /// example, a begin date in month 7 of year Y gives Y/07/30 when GetLastDayOfMonth returns
        /// 30.
        /// </summary>
        private void PdpBDate_SelectedDateChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(pdpEDate.DateString))
            {
                int year = PersianDate.GetYear(pdpBDate.Date);
                int month = PersianDate.GetMonth(pdpBDate.Date);
                int day = PersianDate.GetLastDayOfMonth(year, month);

                pdpEDate.DateString = year.ToString() + "/" + month.ToString("00") + "/" + day.ToString("00");
            }
        }
    }
}
