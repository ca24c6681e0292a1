using DorlaVia;
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Connects to a saved ZK device through App.axCZKEM1, reads its logs into a text file and
    /// opens OpenFileFrm on that file.
    /// </summary>
    public partial class ConnectToZKFrm : BelroroWindow
    {
        public string FileName { get; set; }

        /// <summary>
        /// This device number is passed to every SDK call made here. It is replaced by the number
        /// box on each connect attempt, but only if the port text parsed first, since that parse
        /// comes before it.
        /// </summary>
        int iMachineNumber = 1;

        /// <summary>
        /// Holds every saved device; the combo box gets only the ZK subset, so DeviceList itself is
        /// not filtered.
        /// </summary>
        List<Device_Tbl> DeviceList;
        /// <summary>
        /// This is true only after Connect_Net succeeded. Disconnect checks it, so closing the
        /// window without connecting makes no SDK call and shows no message.
        /// </summary>
        bool connected = false;

        public ConnectToZKFrm()
        {
            InitializeComponent();
            // Loads saved devices after the window shows. Only ZK devices are listed here.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    DeviceList = Device_Tbl.SelectAll();
                    // DType is stored as an int, so the enum is cast to compare, e.g. ZK compares
                    // as 1.
                    cbxDev.ItemsSource = DeviceList.Where(r => r.DType == (int)DType.ZK).ToList();
                }
                catch (Exception ex)
                {
                    // With the default show argument the exception message is both logged and
                    // shown in a message box.
                    BelroroUtils.ErrorHandler.ErrorHandle(ex);
                }
            }));
        }

        /// <summary>
        /// Every close goes through Disconnect; when a device is connected, the user sees the
        /// disconnect confirmation before the window goes.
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
        /// Copies the picked device into the boxes. Connecting reads the boxes, not this object, so
        /// edits made after picking are what get used.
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

        private void BtnConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the IP is checked here; bad port, number or password text is left to the parses
            // below and lands in the catch.
            if (string.IsNullOrEmpty(tbxDevIP.Text))
            {
                new PersianMessageBox().Show("لطفا آی پی مورد نظر را وارد نمایید", "پیام", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            tbkStatus.Text = "در حال اتصال ... لطفا منتظر بمانید";

            // Lets the status text render before Connect_Net blocks the UI thread.
            Utils.UpdateUI();
            this.Cursor = Cursors.Wait;
            try
            {
                // Non-numeric port, number or password text throws here, and the catch reports a
                // connection error. An empty password box sends no password.
                int port = int.Parse(tbxDevPort.Text);
                iMachineNumber = int.Parse(tbxDevNo.Text);
                // The SDK object is made once and kept in App.axCZKEM1, so later attempts, in this
                // window or after reopening it, reuse the same instance.
                if (App.axCZKEM1 == null)
                    App.axCZKEM1 = new zkemkeeper.CZKEM();
                if (!string.IsNullOrEmpty(tbxDevPass.Text))
                    App.axCZKEM1.SetCommPassword(int.Parse(tbxDevPass.Text));

                bool isConnect = App.axCZKEM1.Connect_Net(tbxDevIP.Text, port);

                // The cursor is reset before any message box, so the wait cursor does not stay up
                // while the user reads the result.
                this.Cursor = Cursors.Arrow;
                if (isConnect)
                {
                    connected = true;
                    gbxSettings.IsEnabled = true;
                    tbkStatus.Text = "اتصال برقرار است";
                    new PersianMessageBox().Show("ارتباط با دستگاه برقرار می باشد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    btnDisconnect.IsEnabled = true;
                }
                else
                {
                    // GetLastError fills errorCode by reference; the number is shown to the user
                    // as is and not interpreted.
                    int errorCode = 0;
                    connected = false;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;

                    App.axCZKEM1.GetLastError(ref errorCode);
                    tbkStatus.Text = "اتصال با دستگاه با خطا مواجه شد";
                    new PersianMessageBox().Show("ارتباط با دستگاه برقرار نمی باشد \n لطفا از شبکه و موارد وارد شده در فیلدها مطمئن شوید." + "\n" + "کد خطا : " + errorCode.ToString(), "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                // Only the flag and status are reset here; gbxSettings and btnDisconnect keep
                // whatever state an earlier connect left them in.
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

        private void Disconnect()
        {
            if (connected)
            {
                try
                {
                    // The flag is cleared only when Disconnect returns without throwing. On an
                    // exception connected stays true, so a later close tries to disconnect again.
                    App.axCZKEM1.Disconnect();
                    connected = false;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    new PersianMessageBox().Show("قطع ارتباط با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام قطع ارتباط با دستگاه خطا رخ داده است.");
                }
            }
        }

        private void BtnGetInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // The logs are written to the chosen file, and the import form then opens on that
            // file with the picked date range.
            if (!string.IsNullOrEmpty(tbxAddress.Text))
            {
                FileName = tbxAddress.Text;
                try
                {
                    // ReadAllRecords shows its own message and returns false when the device
                    // refuses the read. Exceptions from the SDK or from writing the file reach the
                    // catch below instead.
                    bool read = ReadAllRecords();

                    this.Cursor = Cursors.Arrow;
                    if (read)
                    {
                        // The picker strings are passed as they stand, so an empty start or end
                        // box reaches OpenFileFrm empty; the path comes from the box, not from
                        // FileName.
                        OpenFileFrm open = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                        open.ShowDialog();
                    }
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
                new PersianMessageBox().Show("لطفا مسیر فایل مورد نظر را مشخص کنید.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
        }

        /// <summary>
        /// Writes every log record of the device to the chosen file, one
        /// "enroll,yyyy/MM/dd,HH:mm,1,0,machine" line each, as the other device windows do. The
        /// device is disabled while it is read and enabled again afterwards.
        /// </summary>
        private bool ReadAllRecords()
        {
            var records = new List<string>();
            // The device is disabled for the whole read and enabled again on both the failure path
            // and the success path.
            App.axCZKEM1.EnableDevice(iMachineNumber, false);
            if (!App.axCZKEM1.ReadGeneralLogData(iMachineNumber))
            {
                int errorCode = 0;
                App.axCZKEM1.GetLastError(ref errorCode);
                App.axCZKEM1.EnableDevice(iMachineNumber, true);
                new PersianMessageBox().Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد." + "\n" + "کد خطا : " + errorCode.ToString(), "خطا", PMBButtons.OK, PMBIcons.Error);
                return false;
            }

            string enrollNumber;
            int verifyMode, inOutMode, year, month, day, hour, minute, second;
            int workCode = 0;
            // Each call yields one record through the out parameters and returns false after the
            // last one; verifyMode, inOutMode and seconds are read but not written.
            while (App.axCZKEM1.SSR_GetGeneralLogData(iMachineNumber, out enrollNumber, out verifyMode, out inOutMode,
                out year, out month, out day, out hour, out minute, out second, ref workCode))
            {
                // Example: enroll 15, month 7, day 3, 8:05, machine 1 gives
                // "15,y/07/03,08:05,1,0,1", where the year is written unpadded as the device gives
                // it.
                records.Add(enrollNumber + "," + year.ToString() + "/" + month.ToString("00") + "/" + day.ToString("00") + ","
                    + hour.ToString("00") + ":" + minute.ToString("00") + ",1,0," + iMachineNumber.ToString());
            }
            App.axCZKEM1.EnableDevice(iMachineNumber, true);

            // WriteAllLines replaces any existing file. With no records it writes an empty file
            // and the method still reports success.
            File.WriteAllLines(tbxAddress.Text, records);
            new PersianMessageBox().Show("تردد ها با موفقیت ذخیره شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
            return true;
        }

        private void BtnBrows_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A Windows Forms save dialog is used; only the path is taken, and nothing is
                // written until logs are read.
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
        /// Fills the end date only when it is empty, using the last day of the start date's month.
        /// </summary>
        private void PdpBDate_SelectedDateChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Example: a start date in month 7 gives "year/07/30", and one in month 2 gives day
            // 31; the last day comes from PersianCalendar, so month 12 gives 29, or 30 in a leap
            // year.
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
