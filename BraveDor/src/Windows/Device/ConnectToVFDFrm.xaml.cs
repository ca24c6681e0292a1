/*
 * Lets the user pick a saved face device or type its number, IP, port and password, then opens a
 * TCP link through SBXPCDLL. A successful link enables the controls for setting the device clock
 * and exporting attendance logs to a text file. The devno field is set on each connect and is the
 * device number every later SBXPCDLL call uses. Connected decides whether Disconnect talks to the
 * device, so closing the window without a successful connect makes no device call. Clock setting
 * and log reading both call EnableDevice with 0 before their work and with 1 after it, whatever
 * the outcome.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO;
using BelroroUtils;
using DorlaVia;
using BraveDor.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using sbxpc;
using BraveDor.Sources;

namespace BraveDor.Windows.Device
{
    public partial class ConnectToVFDFrm : BelroroWindow
    {
        /// <summary>
        /// True only between a successful ConnectTcpip and the next Disconnect; Disconnect checks
        /// it, so it can safely run from Window_Closing at any time.
        /// </summary>
        private bool Connected = false;
        /// <summary>
        /// Device number passed to every SBXPCDLL call; it stays 1 until a connect parses tbxDevNo,
        /// and it is overwritten even when that connect then fails.
        /// </summary>
        private int devno = 1;
        public string FileName { get; set; }
        public int MachineNumber { get; set; }

        public ConnectToVFDFrm()
        {
            InitializeComponent();
            // The device list loads at background priority after construction, so the window
            // appears first; only rows whose DType equals the Face value reach the combo box, and
            // a database error goes to ErrorHandler, leaving the combo box without items.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    var Items = Device_Tbl.SelectAll();
                    cbxDev.ItemsSource = Items.Where(r => r.DType == (int)DType.Face).ToList();
                }
                catch (Exception ex) { ErrorHandler.ErrorHandle(ex); }
            }));
        }

        private void Window_Closing(object sender, CancelEventArgs e) { Disconnect(); }

        private void Window_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) { this.Close(); } }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) { Close(); }

        private void CbxDev_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen row into the text boxes, which stay editable, so the connect step
            // reads the boxes rather than the row; a cleared selection leaves the last values in
            // place.
            Device_Tbl dt = cbxDev.SelectedItem as Device_Tbl;
            if (dt != null)
            {
                tbxDevNo.Text = dt.DNumber.ToString();
                tbxDevIP.Text = dt.IP;
                tbxDevPass.Text = dt.Pass;
                tbxDevPort.Text = dt.Port.ToString();
            }
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            bool res = false;
            // Number, IP and port must be non-empty; the password may be empty.
            if (string.IsNullOrEmpty(tbxDevNo.Text))
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("لطفا شماره دستگاه را وارد نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbxDevIP.Text))
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("لطفا آی پی دستگاه را وارد نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbxDevPort.Text))
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("لطفا پورت دستگاه را وارد نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            try
            {
                // An empty password becomes 0; non-numeric number, port or password text throws
                // FormatException, which the catch turns into a failed result and the error
                // message below.
                int password = 0; if (!string.IsNullOrEmpty(tbxDevPass.Text)) { password = Convert.ToInt32(tbxDevPass.Text); }
                string IPAddress = tbxDevIP.Text;
                int NetPort = Convert.ToInt32(tbxDevPort.Text);
                devno = Convert.ToInt32(tbxDevNo.Text);
                res = SBXPCDLL.ConnectTcpip(devno, IPAddress, NetPort, password);
            }
            catch (Exception ex) { res = false; ErrorHandler.ErrorHandle(ex); }
            // On success the settings group and Disconnect button are enabled and Connect is
            // disabled, so a second connect cannot be started over the open link.
            if (res == true)
            {
                Connected = true;
                gbxSettings.IsEnabled = true;
                btnConnect.IsEnabled = false;
                btnDisconnect.IsEnabled = true;
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("دستگاه با موفقیت شناسایی شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
            else
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("دستگاه با موفقیت شناسایی نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }

        private void BtnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            tbkStatus.Text = "اتصال قطع شد";
            Disconnect();
        }

        /// <summary>
        /// Acts only when Connected is true; the controls return to the disconnected state only if
        /// SBXPCDLL.Disconnect does not throw, otherwise the flag stays set and the error is
        /// reported.
        /// </summary>
        private void Disconnect()
        {
            if (Connected)
            {
                try
                {
                    SBXPCDLL.Disconnect(devno);
                    Connected = false;
                    btnConnect.IsEnabled = true;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("قطع اتصال با موفقیت انجام شد", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                catch (Exception ex) { ErrorHandler.ErrorHandle(ex); }
            }
        }

        private void BtnGetInfo_Click(object sender, RoutedEventArgs e)
        {
            ReadAllRecords();
        }

        /// <summary>
        /// Holds one attendance record as filled through the out parameters of GetAllGLogData;
        /// ReadAllRecords reuses a single instance for every record.
        /// </summary>
        private struct GeneralLogInfo
        {             //structure to store log info
            public int dwTMachineNumber;
            public int dwEnrollNumber;
            public int dwEMachineNumber;
            public int dwVerifyMode;
            public int dwYear;
            public int dwMonth;
            public int dwDay;
            public int dwHour;
            public int dwMinute;
        };

        private void BtnSetTime_Click(object sender, RoutedEventArgs e)
        {
            bool res = false;
            try
            {
                // SetDeviceTime runs only when the EnableDevice call with 0 succeeded; the call
                // with 1 below runs on every path, including after an exception, and its result is
                // ignored.
                res = SBXPCDLL.EnableDevice(devno, 0);
                if (res)
                {
                    res = SBXPCDLL.SetDeviceTime(devno);
                }
            }
            catch (Exception ex) { ErrorHandler.ErrorHandle(ex); }
            SBXPCDLL.EnableDevice(devno, 1);
            if (res)
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("تنظیم ساعت با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
            else
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("تنظیم ساعت با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }
        private void BtnBrows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only picks the target path; the file is written later by ReadAllRecords, which
                // replaces any existing file of that name.
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.DefaultExt = ".txt";
                sfd.Filter = "Text documents (.txt)|*.txt";
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    tbxAddress.Text = sfd.FileName;
                }
            }
            catch (Exception ex) { ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل با موفقیت انجام نشد."); }
        }

        private void ReadAllRecords()
        {
            bool ret = true; int sEnrollNumber = 0; GeneralLogInfo tLog;
            if (string.IsNullOrEmpty(tbxAddress.Text))
            {
                PersianMessageBox pmb = new PersianMessageBox();
                pmb.Show("لطفا مسیر فایل را مشخص نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            try
            {
                this.Cursor = Cursors.Wait;
                DateTime BDate = DateTime.MinValue; DateTime EDate = DateTime.MinValue;
                if (!string.IsNullOrEmpty(pdpBDate.DateString)) { BDate = pdpBDate.Date; }
                if (!string.IsNullOrEmpty(pdpEDate.DateString)) { EDate = pdpEDate.Date; }
                List<string> sLogs = new List<string>();
                tLog = new GeneralLogInfo();
                // The &= operator evaluates its right side even when ret is already false, so
                // ReadAllGLogData runs even if the first call failed; either failure stops the
                // read and re-enables the device.
                ret &= SBXPCDLL.EnableDevice(devno, 0);
                ret &= SBXPCDLL.ReadAllGLogData(devno);
                if (!ret)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    SBXPCDLL.EnableDevice(devno, 1);
                    this.Cursor = Cursors.Arrow;
                    return;
                }
                // Each GetAllGLogData call returns the next record until it returns false; that
                // last, failing call adds nothing, so an empty log still yields an empty file.
                do
                {
                    ret = SBXPCDLL.GetAllGLogData(devno, out tLog.dwTMachineNumber, out tLog.dwEnrollNumber, out tLog.dwEMachineNumber, out tLog.dwVerifyMode, out tLog.dwYear, out tLog.dwMonth, out tLog.dwDay, out tLog.dwHour, out tLog.dwMinute, out sEnrollNumber);
                    if (ret)
                    {
                        // Builds "enroll,year/MM/dd,HH:mm,1,0,devno": month 3 and minute 7 become
                        // "03" and "07", the year is not padded, and the last field is the
                        // connected device number, not a field of the record.
                        string sLog = tLog.dwEnrollNumber.ToString() + "," + tLog.dwYear.ToString() + "/" + tLog.dwMonth.ToString("00") + "/" + tLog.dwDay.ToString("00") + "," + tLog.dwHour.ToString("00") + ":" + tLog.dwMinute.ToString("00") + ",1,0," + devno.ToString();
                        sLogs.Add(sLog);
                    }
                }
                while (ret);
                File.WriteAllLines(tbxAddress.Text, sLogs);
                PersianMessageBox pmbb = new PersianMessageBox();
                pmbb.Show("تردد ها با موفقیت ذخیره شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                // After writing, the file path and the raw date picker strings are handed to
                // OpenFileFrm, which is shown modally.
                OpenFileFrm openFirm = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                openFirm.ShowDialog();
            }
            catch (Exception ex) { ErrorHandler.ErrorHandle(ex, false); PersianMessageBox pmb = new PersianMessageBox(); pmb.Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error); }
            // Runs after both success and the catch, so the device is re-enabled and the cursor
            // restored unless the early failure return above already did so.
            SBXPCDLL.EnableDevice(devno, 1);
            this.Cursor = Cursors.Arrow;
        }

        private void PdpBDate_SelectedDateChange(object sender, SelectionChangedEventArgs e)
        {
            // Fills the end date only when it is empty, using the last day of the begin date's
            // Persian month; if GetLastDayOfMonth returns 30 for month 7, the result is
            // year/07/30. An end date already set is never changed.
            if (string.IsNullOrEmpty(pdpEDate.DateString))
            {
                int year = PersianDate.GetYear(pdpBDate.Date);
                int month = PersianDate.GetMonth(pdpBDate.Date);
                int day = PersianDate.GetLastDayOfMonth(year, month);
                pdpEDate.DateString = year.ToString() + @"/" + month.ToString("00") + @"/" + day.ToString("00");
            }
        }
    }
}
