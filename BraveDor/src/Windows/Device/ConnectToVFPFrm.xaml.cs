/*
 * Works with a VingerPrint-type clock through the FP_CLOCK ActiveX control. It connects over IP,
 * sets the device time, and reads every attendance log into a comma-separated text file that
 * OpenFileFrm then opens. Before the window shows, the constructor registers FP_CLOCK.ocx with
 * regsvr32 if no marker file exists, and it fills the device combo in the background. The Loaded
 * handler creates the control inside a WindowsFormsHost; if that fails, it deletes the marker and
 * closes the window, so the next opening registers again. Every device call uses the axFP_CLOCK
 * field and the devno set at connect time, so a connect must come first.
 */
using DorlaVia;
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Interaction logic for ConnectToVFPFrm.xaml
    /// </summary>
    public partial class ConnectToVFPFrm : BelroroWindow
    {
        /// <summary>
        /// Set only after a successful connect. Disconnect does nothing while it is false.
        /// </summary>
        private bool Connected = false;
        /// <summary>
        /// Created in the Loaded handler, not the constructor. If creation fails, the window
        /// closes.
        /// </summary>
        private AxFP_CLOCKLib.AxFP_CLOCK axFP_CLOCK;
        /// <summary>
        /// Device number passed to every control call. It defaults to 1 and is replaced from the
        /// number box on each connect attempt.
        /// </summary>
        private int devno = 1;
        public string FileName { get; set; }

        public int MachineNumber { get; set; }

        /// <summary>
        /// Receives one log record per GetAllGLogData call through ref fields. A single instance is
        /// reused for all records, so each field holds the last record read. Only the enroll number
        /// and the date and time fields reach the file.
        /// </summary>
        public struct GeneralLogInfo
        {
            public int dwTMachineNumber;
            public int dwEnrollNumber;
            public int dwEMachineNumber;
            public int dwVerifyMode;
            public int dwYear;
            public int dwMonth;
            public int dwDay;
            public int dwHour;
            public int dwMinute;
        }

        public ConnectToVFPFrm()
        {
            InitializeComponent();
            CheckRegisterPalizFingerPrint();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
              {
                  try
                  {
                      var devs = Device_Tbl.SelectAll();
                      // Only VingerPrint devices are listed for this clock kind.
                      cbxDev.ItemsSource = devs.Where(r => r.DType == (int)DType.VingerPrint).ToList();
                  }
                  catch (Exception ex)
                  {
                      BelroroUtils.ErrorHandler.ErrorHandle(ex);
                  }
              }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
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
        /// Number, IP and port are required and checked in that order, while an empty password
        /// sends 0. A non-numeric value in any box throws into the catch, leaving the result false.
        /// </summary>
        private void BtnConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool blnIsConnected = false;
            if (string.IsNullOrEmpty(tbxDevNo.Text))
            {
                new PersianMessageBox().Show("لطفا شماره دستگاه را وارد نمایید.", "یادآوری", Button: PMBButtons.OK, Icon: PMBIcons.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbxDevIP.Text))
            {
                new PersianMessageBox().Show("لطفا آی پی دستگاه را وارد نمایید.", "یادآوری", Button: PMBButtons.OK, Icon: PMBIcons.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbxDevPort.Text))
            {
                new PersianMessageBox().Show("لطفا پورت دستگاه را وارد نمایید.", "یادآوری", Button: PMBButtons.OK, Icon: PMBIcons.Warning);
                return;
            }
            try
            {
                int password = 0;
                if (!string.IsNullOrEmpty(tbxDevPass.Text))
                {
                    password = Convert.ToInt32(tbxDevPass.Text);
                }
                string ip = tbxDevIP.Text;
                int port = Convert.ToInt32(tbxDevPort.Text);
                devno = Convert.ToInt32(tbxDevNo.Text);
                // The port is opened with devno and then SetIPAddress sets the network target.
                // OpenCommPort runs again only when SetIPAddress returns true, and that second
                // result decides success. The ip string is passed by ref as the control's
                // signature requires.
                axFP_CLOCK.OpenCommPort(devno);
                blnIsConnected = axFP_CLOCK.SetIPAddress(ref ip, port, password);
                if (blnIsConnected)
                {
                    blnIsConnected = axFP_CLOCK.OpenCommPort(devno); 

                }
            }
             catch (Exception ex)
            {
                blnIsConnected = false;
                BelroroUtils.ErrorHandler.ErrorHandle(ex);
            }
            finally
            {
                // The finally block runs after the catch too, so an exception is reported twice:
                // once by ErrorHandle and again as the failure message.
                if (blnIsConnected)
                {
                    this.Connected = true;
                    this.gbxSettings.IsEnabled = true;
                    this.btnConnect.IsEnabled = false;
                    this.btnDisconnect.IsEnabled = true;
                    new PersianMessageBox().Show("دستگاه با موفقیت شناسایی شد.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("دستگاه با موفقیت شناسایی نشد.", "خطا", Button: PMBButtons.OK, Icon: PMBIcons.Error);
                }
            }
        }

        private void BtnDisconnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            tbkStatus.Text = "اتصال قطع شد";
            Disconnect();
        }

        /// <summary>
        /// Closes the port before resetting the buttons. If CloseCommPort throws, Connected stays
        /// true, so a later call such as window closing tries again.
        /// </summary>
        private void Disconnect()
        {
            if (Connected)
            {
                try
                {
                    axFP_CLOCK.CloseCommPort();
                    Connected = false;
                    btnConnect.IsEnabled = true;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    new PersianMessageBox().Show("قطع اتصال با موفقیت انجام شد", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandle(ex);
                }
            }
        }

        private void BtnGetInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReadAllRecords();
        }

        /// <summary>
        /// The device is disabled (0) while SetDeviceTime runs and re-enabled (1) afterwards. The
        /// message depends only on SetDeviceTime's result, because that assignment replaces the one
        /// from EnableDevice.
        /// </summary>
        private void BtnSetTime_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool blnRes = false;
            try
            {
                blnRes = axFP_CLOCK.EnableDevice(devno, 0);
                blnRes = axFP_CLOCK.SetDeviceTime(devno);
                axFP_CLOCK.EnableDevice(devno, 1);
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex);
            }
            finally
            {
                if (blnRes)
                {
                    new PersianMessageBox().Show("تنظیم ساعت با موفقیت انجام شد.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("تنظیم ساعت با موفقیت انجام نشد.", "خطا", Button: PMBButtons.OK, Icon: PMBIcons.Error);
                }
            }
        }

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
        /// Requires a file path. The date pickers are not used to filter records here; their
        /// strings go only to OpenFileFrm, which receives the whole log file.
        /// </summary>
        private void ReadAllRecords()
        {
            bool blnRes = true;
            if (string.IsNullOrEmpty(tbxAddress.Text))
            {
                new PersianMessageBox().Show("لطفا مسیر فایل را مشخص نمایید.", "یادآوری", Button: PMBButtons.OK, Icon: PMBIcons.Warning);
                return;
            }

            try
            {
                this.Cursor = Cursors.Wait;
                DateTime bDate = DateTime.MinValue;
                DateTime eDate = DateTime.MinValue;
                if (!string.IsNullOrEmpty(pdpBDate.DateString))
                {
                    bDate = pdpBDate.Date;
                }
                if (!string.IsNullOrEmpty(pdpEDate.DateString))
                {
                    eDate = pdpEDate.Date;
                }

                var records = new List<string>();
                GeneralLogInfo strGLogInfo = new GeneralLogInfo();

                // blnRes starts true and is combined with &=, so disabling the device and
                // ReadAllGLogData must both succeed. On failure, the device is re-enabled before
                // returning.
                blnRes &= axFP_CLOCK.EnableDevice(devno, 0);
                blnRes &= axFP_CLOCK.ReadAllGLogData(devno);
                if (!blnRes)
                {
                    new PersianMessageBox().Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد.", "خطا", Button: PMBButtons.OK, Icon: PMBIcons.Error);
                    axFP_CLOCK.EnableDevice(devno, 1);

                    this.Cursor = Cursors.Arrow;
                    return;
                }
                // Calls GetAllGLogData until it returns false, and only true results are added. If
                // the first call returns false, records stays empty and an empty file is written.
                do
                {
                    blnRes =  axFP_CLOCK.GetAllGLogData(devno,
                        ref strGLogInfo.dwTMachineNumber,
                        ref strGLogInfo.dwEnrollNumber,
                        ref strGLogInfo.dwEMachineNumber,
                        ref strGLogInfo.dwVerifyMode,
                        ref strGLogInfo.dwYear,
                        ref strGLogInfo.dwMonth,
                        ref strGLogInfo.dwDay,
                        ref strGLogInfo.dwHour,
                        ref strGLogInfo.dwMinute);
                    if (blnRes)
                    {
                        // For example, enroll 25, month 7, day 3, hour 8, minute 5 and devno 1
                        // give "25,Y/07/03,08:05,1,0,1", where Y is the unpadded year. The "1,0"
                        // fields are constants.
                        string str = strGLogInfo.dwEnrollNumber.ToString() + ","
                                        + strGLogInfo.dwYear.ToString() + "/"
                                        + strGLogInfo.dwMonth.ToString("00") + "/"
                                        + strGLogInfo.dwDay.ToString("00") + ","
                                        + strGLogInfo.dwHour.ToString("00") + ":"
                                        + strGLogInfo.dwMinute.ToString("00") + ",1,0,"
                                        + devno.ToString();
                        records.Add(str);
                    }
                } 
                while (blnRes == true);
                // WriteAllLines replaces any existing file at the path. The device is then
                // re-enabled before the success message.
                File.WriteAllLines(tbxAddress.Text, records);
                axFP_CLOCK.EnableDevice(devno, 1);
                new PersianMessageBox().Show("تردد ها با موفقیت ذخیره شد.", "پیام", Button: PMBButtons.OK, Icon: PMBIcons.Information);

                OpenFileFrm open = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                open.ShowDialog();
            }
            catch (Exception ex)
            {
                // The device is re-enabled here as well, so an exception while reading does not
                // leave it disabled.
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
               new PersianMessageBox().Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد.", "خطا", Button: PMBButtons.OK, Icon: PMBIcons.Error);
                axFP_CLOCK.EnableDevice(devno, 1);
            }
            // Reached after success or the catch. The early-return path resets the cursor itself.
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The control is built in code, hidden, and placed in a WindowsFormsHost that is added to
        /// griHost. Reading Handle forces the control's window to be created here, so a creation
        /// failure is caught in this handler. Any exception is reported as an unregistered device.
        /// </summary>
        private void BelroroWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isError = false;
            try
            {
                System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
                this.axFP_CLOCK = new AxFP_CLOCKLib.AxFP_CLOCK();
                this.axFP_CLOCK.Enabled = true;
                this.axFP_CLOCK.Location = new System.Drawing.Point(476, 382);
                this.axFP_CLOCK.Name = "axFP_CLOCK";
                this.axFP_CLOCK.Size = new System.Drawing.Size(100, 50);
                this.axFP_CLOCK.TabIndex = 11;
                this.axFP_CLOCK.Visible = false;
                ((System.ComponentModel.ISupportInitialize)(this.axFP_CLOCK)).BeginInit();
                host.Child = this.axFP_CLOCK;
                var temp = this.axFP_CLOCK.Handle;

                this.griHost.Children.Add(host);
            }
            catch (Exception ex)
            {
                isError = true;
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "دستگاه اثر انگشت در سیستم ثبت نشده است.\nلطفا فقط برای یکبار نرم افزار را بصورت Run as administrator اجرا و سپس این فرم را مجددا باز نمایید تا دستگاه ثبت شود.");
            }

            // Deleting the marker makes CheckRegisterPalizFingerPrint run regsvr32 again the next
            // time this window opens.
            if (isError)
            {
                if (File.Exists(AccessDB.CurrentPath + @"\DevReg\RegisterFP.txt"))
                {
                    File.Delete(AccessDB.CurrentPath + @"\DevReg\RegisterFP.txt");
                }
                this.Close();
            }
        }

        /// <summary>
        /// Registers only when the marker is missing and the OCX file exists. It waits for cmd to
        /// exit and then creates the marker whatever regsvr32's outcome, so a failed registration
        /// is retried only after the Loaded handler deletes the marker. The stream from File.Create
        /// is disposed at once so the file is not held open. Errors are reported and construction
        /// continues.
        /// </summary>
        public void CheckRegisterPalizFingerPrint()
        {
            try
            {
                if (!File.Exists(BelroroUtils.AccessDB.CurrentPath + @"\DevReg\RegisterFP.txt"))
                {
                    if (File.Exists(BelroroUtils.AccessDB.CurrentPath + @"\DevReg\FP_CLOCK.ocx"))
                    {
                        var process = new System.Diagnostics.Process
                        {
                            StartInfo =
                            {
                                Arguments = "/c regsvr32 \"" + BelroroUtils.AccessDB.CurrentPath + @"\DevReg\FP_CLOCK.ocx" + "\"",
                                CreateNoWindow = true,
                                FileName = "cmd",
                                UseShellExecute = false
                            }
                        };
                        process.Start();
                        process.WaitForExit();


                        File.Create(BelroroUtils.AccessDB.CurrentPath + @"\DevReg\RegisterFP.txt").Dispose();
                    }


                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
            }
        }

        /// <summary>
        /// The end date is filled only while it is empty, set to the last day of the begin date's
        /// Persian month in the form year/MM/dd. For example, month 7 with a last day of 30 gives
        /// Y/07/30.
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
