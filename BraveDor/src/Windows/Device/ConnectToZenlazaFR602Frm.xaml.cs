/*
 * Drives one fingerprint terminal over TCP/IP through static sbxpc.SBXPCDLL calls, all keyed by
 * the shared MachineNumber field. Picking a stored device fills the connection boxes, and a
 * successful connect enables the settings group. Each device action first takes the device offline
 * with EnableDevice(…, 0), does its work, then calls EnableDevice(…, 1). Fetching writes every log
 * record to a text file at the chosen path, then opens OpenFileFrm with the two date strings and
 * that path. Closing the window or pressing disconnect releases the link only while IsConnected is
 * set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorlaVia;
using BraveDor.Model;
using BraveDor.Sources;
using BelroroUtils;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Interaction logic for ConnectToZenlazaFR602Frm.xaml
    /// </summary>
    public partial class ConnectToZenlazaFR602Frm
    {
        #region FileName Variable And Class Initialized

        /// <summary>
        /// Set from the path box each time data is fetched; nothing in this class reads it back.
        /// </summary>
        public string FileName { get; set; }

        #endregion

        #region Initialized
        /// <summary>
        /// Machine number passed to every device call. Starts at 1 and is replaced when a device is
        /// picked, or when connect, fetch and admin removal parse the number box (connect keeps it
        /// when the box is empty); clock setting uses whatever value it holds at that moment.
        /// </summary>
        int MachineNumber = 1;
        /// <summary>
        /// Connect branches on this flag, and DisconnectDevice does nothing while it is false.
        /// </summary>
        bool IsConnected = false;
        /// <summary>
        /// Every stored device row, loaded once after the window appears.
        /// </summary>
        List<Device_Tbl> DeviceList;

        public ConnectToZenlazaFR602Frm()
        {
            InitializeComponent();

            // Loading is queued at Background priority so the window can render before the
            // database call; until it runs the combo box stays empty.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    DeviceList = Device_Tbl.SelectAll();
                    // Only FR602 devices are offered.
                    cbxDev.ItemsSource = DeviceList.Where(r => r.DType == (int)DType.FR602).ToList();
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandle(ex, true);
                }
            })
            );
        }

        #endregion
               
        #region RoutedEvents

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Releases the device however the window closes, including via Escape or cancel;
            // DisconnectDevice skips the call when nothing is connected.
            DisconnectDevice();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            
            Close();
        }

        private void CbxDev_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Device_Tbl SelectedDvc = cbxDev.SelectedItem as Device_Tbl;
            if (SelectedDvc != null)
            {
                tbxDevNo.Text = SelectedDvc.DNumber.ToString();
                tbxDevIP.Text = SelectedDvc.IP;
                tbxDevPass.Text = SelectedDvc.Pass;
                tbxDevPort.Text = SelectedDvc.Port.ToString();

                // TryParse writes 0 into MachineNumber when the text is not a whole number, so a
                // bad DNumber leaves 0 rather than the previous value.
                int.TryParse(tbxDevNo.Text, out MachineNumber);
            }
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            // The IP is only checked for being empty; port and password are parsed in the connect
            // call below.
            if (string.IsNullOrEmpty(tbxDevIP.Text))
            {
                new PersianMessageBox().Show("لطفا آی پی مورد نظر را وارد نمایید", "پیام", PMBButtons.OK,
                    PMBIcons.Information);
                return;
            }

            tbkStatus.Text = "در حال اتصال ... لطفا منتظر بمانید";
            // Flushes the status text to the screen before the blocking connect call.
            Utils.UpdateUI();
            this.Cursor = Cursors.Wait;

            try
            {
                if (!IsConnected)
                {
                    if (!string.IsNullOrEmpty(tbxDevNo.Text))
                        MachineNumber = Convert.ToInt32(tbxDevNo.Text);
                    // Convert.ToInt32 throws on an empty or non-numeric port or password, which
                    // lands in the catch below, so the password box must hold digits.
                    if (sbxpc.SBXPCDLL.ConnectTcpip(MachineNumber, tbxDevIP.Text, Convert.ToInt32(tbxDevPort.Text), Convert.ToInt32(tbxDevPass.Text)))
                    {
                        IsConnected = true;
                        gbxSettings.IsEnabled = true;
                        btnConnect.IsEnabled = false;
                        btnDisconnect.IsEnabled = true;
                        this.Cursor = null;
                        new PersianMessageBox().Show("دستگاه با موفقیت شناسایی شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    }
                    else
                    {
                        this.Cursor = null;
                        tbkStatus.Text = "خطا در اتصال با دستگاه!";
                        new PersianMessageBox().Show("دستگاه با موفقیت شناسایی نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    // Reached only if connect is pressed while connected, which the disabled
                    // button normally prevents; it drops the link without resetting the buttons.
                    IsConnected = false;
                    sbxpc.SBXPCDLL.Disconnect(MachineNumber);
                }
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                IsConnected = false;
                tbkStatus.Text = "خطا در اتصال با دستگاه!";
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex,
                    "هنگام ارتباط با دستگاه خطا رخ داده است.");
            }
        }

        private void BtnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            tbkStatus.Text = "اتصال قطع شد";
            DisconnectDevice();
        }

        private void BtnGetInfo_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            if (!string.IsNullOrEmpty(tbxAddress.Text))
            {
                FileName = tbxAddress.Text;
                try
                {
                    // A bad number shows a message, but the read still goes ahead with the
                    // previous MachineNumber.
                    MachineNumber = int.Parse(tbxDevNo.Text);
                }
                catch
                {
                    new PersianMessageBox().Show("لطفا شماره دستگاه صحیح را وارد نمایید.", "پیام", PMBButtons.OK,
                           PMBIcons.Information);
                }
                try
                {
                    ReadAllRecords();
                    this.Cursor = Cursors.Arrow;
                    // The date strings go only to OpenFileFrm; the file itself was written with
                    // every record the device returned.
                    var openFileFrm = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                    openFileFrm.ShowDialog();
                }
                catch (Exception ex)
                {
                    this.Cursor = Cursors.Arrow;
                    BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex,
                        "هنگام دریافت اطلاعات خطا رخ داده است.");
                }

            }
            else
            {
                this.Cursor = Cursors.Arrow;
                new PersianMessageBox().Show("لطفا مسیر فایل مورد نظر را مشخص کنید.", "پیام", PMBButtons.OK,
                                           PMBIcons.Information);
            }

        }


        private void ReadAllRecords()
        {
            if (string.IsNullOrEmpty(tbxAddress.Text))
            {
                new PersianMessageBox().Show("لطفا مسیر فایل را مشخص نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return;
            }
            try
            {
                this.Cursor = Cursors.Wait;

                var listCheck = new List<string>();
                // Passing 0 takes the terminal offline while its log is read; if that fails
                // nothing is read and no file is written.
                if (!sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 0))
                {
                    new PersianMessageBox().Show("دستگاه جهت خواندن ترددها غیرفعال نمی شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    this.Cursor = null;
                    return;
                }

                // ReadAllGLogData loads the log on the device side, then each GetAllGLogData call
                // hands back one record until it returns false.
                if (!sbxpc.SBXPCDLL.ReadAllGLogData(MachineNumber))
                {
                    var Err = 0;
                    sbxpc.SBXPCDLL.GetLastError(MachineNumber, out Err);
                    new PersianMessageBox().Show("در زمان خواندن اطلاعات دستگاه خطا رخ داده است.\nکد خطا : " + Err, "پیام", PMBButtons.OK, PMBIcons.Information);
                    sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 1);
                    this.Cursor = null;
                    return;
                }
                else
                {
                    int vTMachineNumber = 0;
                    int vEnrollNumber = 0;
                    int vEMachineNumber = 0;
                    int vVerifyMode = 0;
                    int vYear = 0;
                    int vMonth = 0;
                    int vDay = 0;
                    int vHour = 0;
                    int vMinute = 0;
                    int vSecond = 0;
                    while (sbxpc.SBXPCDLL.GetAllGLogData(MachineNumber, out vTMachineNumber, out vEnrollNumber, out vEMachineNumber,
                        out vVerifyMode, out vYear, out vMonth, out vDay, out vHour, out vMinute, out vSecond))
                    {
                        // Line layout is enroll,date,time,verify mode,0,machine. For enroll 15,
                        // month 3, day 5, 8:07, mode 1 on machine 1 the line is
                        // "15,yyyy/03/05,08:07,1,0,1" with an unpadded year; seconds,
                        // vTMachineNumber and vEMachineNumber are dropped.
                        string strLogRecord = string.Format("{0},{1}/{2}/{3},{4}:{5},{6},0,{7}", vEnrollNumber,
                                vYear, vMonth.ToString("00"), vDay.ToString("00"), vHour.ToString("00"), vMinute.ToString("00"), vVerifyMode, MachineNumber.ToString());
                        listCheck.Add(strLogRecord);
                    }
                }

                // Reached once the log was read; a failed read brings the device back online above
                // and writes no file.
                sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 1);


                // WriteAllLines creates or overwrites the file; when no records came back it
                // leaves an empty file.
                File.WriteAllLines(tbxAddress.Text, listCheck);
                this.Cursor = null;
                new PersianMessageBox().Show("تردد ها با موفقیت ذخیره شد.", "پیام", PMBButtons.OK,
                                       PMBIcons.Information);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                new PersianMessageBox().Show("خواندن اطلاعات از دستگاه با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }

            this.Cursor = Cursors.Arrow;
        }

        private void BtnSetTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var err = 0;
                // The device goes offline first; SetDeviceTime receives only the machine number,
                // so no time value is passed from this code.
                if (!sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 0))
                {
                    new PersianMessageBox().Show("دستگاه جهت تنظیم تاریخ و ساعت غیرفعال نمی شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (sbxpc.SBXPCDLL.SetDeviceTime(MachineNumber))
                {
                    new PersianMessageBox().Show("تنظیم ساعت با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    sbxpc.SBXPCDLL.GetLastError(MachineNumber, out err);
                    new PersianMessageBox().Show("تنظیم ساعت با موفقیت انجام نشد.\nکد خطا : " + err, "خطا", PMBButtons.OK, PMBIcons.Error);
                }
                // Runs after both success and failure, bringing the device back online.
                sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 1);
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, true);
            }

        }

        private void BtnDelAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed again here so the number box, not the last combo selection, decides which
                // device is changed.
                MachineNumber = int.Parse(tbxDevNo.Text);
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "شماره دستگاه وارد شده نادرست می باشد.");
                return;
            }
            try
            {

                if (new PersianMessageBox().Show("آیا از حذف مدیر دستگاه مطمئن هستید؟", "اخطار", PMBButtons.YesNo,
                                                                     PMBIcons.Warning) == PMBResult.Yes)
                {
                    var vEnrollNumber = 0;
                    var vEMachineNumber = 0;
                    var vPassWordMode = 0;
                    var vMachinePrivilege = 0;
                    var vEnableFlag = 0;

                    if (!sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 0))
                    {
                        new PersianMessageBox().Show("امکان غیر فعال نمودن دستگاه جهت انجام عملیات وجود ندارد.", "پیام",
                                                                     PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    sbxpc.SBXPCDLL.ReadAllUserID(MachineNumber);
                    // Each call yields one enrolled user. Any user with nonzero privilege is
                    // rewritten with privilege 0, keeping its password mode, with MachineNumber
                    // passed where vEMachineNumber was read. The loop stops at the first failed
                    // change.
                    while (sbxpc.SBXPCDLL.GetAllUserID(MachineNumber, out vEnrollNumber, out vEMachineNumber, out vPassWordMode, out vMachinePrivilege, out vEnableFlag))
                    {
                        if (vMachinePrivilege != 0)
                        {
                            vMachinePrivilege = 0;
                            if (!sbxpc.SBXPCDLL.ModifyPrivilege(MachineNumber, vEnrollNumber, MachineNumber, vPassWordMode, vMachinePrivilege))
                            {
                                new PersianMessageBox().Show("عملیات با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                                sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 1);
                                return;
                            }
                        }
                    }

                    // Success is judged only by the re-enable result, after every user has been
                    // processed.
                    if (sbxpc.SBXPCDLL.EnableDevice(MachineNumber, 1))
                    {
                        new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    }
                    else
                    {
                        new PersianMessageBox().Show("حذف با موفقیت انجام نشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات با موفقیت انجام نشد.");
            }
        }

        private void BtnBrows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A save dialog, so the chosen path may name a file that does not exist yet.
                var dlg = new System.Windows.Forms.SaveFileDialog { DefaultExt = ".txt", Filter = "Text documents (.txt)|*.txt" };

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    tbxAddress.Text = dlg.FileName;
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل با موفقیت انجام نشد.");
            }
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// برای قطع اتصال به دستگاه بکار می رود
        /// </summary>
        private void DisconnectDevice()
        {
            try
            {
                if (IsConnected)
                {

                    sbxpc.SBXPCDLL.Disconnect(MachineNumber);


                    IsConnected = false;
                    gbxSettings.IsEnabled = false;
                    btnConnect.IsEnabled = true;
                    btnDisconnect.IsEnabled = false;

                    new PersianMessageBox().Show("قطع اتصال با موفقیت انجام شد.", "پیام", PMBButtons.OK,
                             PMBIcons.Information);
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, true);
            }

        }

        #endregion

        private void PdpBDate_SelectedDateChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only fills an empty end date, so an end date the user already chose is kept. A begin
            // date in month 7 gives "year/07/lastDay".
            if (string.IsNullOrEmpty(pdpEDate.DateString))
            {
                int year = PersianDate.GetYear(pdpBDate.Date);
                int month = PersianDate.GetMonth(pdpBDate.Date);
                int lastDay = PersianDate.GetLastDayOfMonth(year, month);
                pdpEDate.DateString = string.Format("{0}/{1:00}/{2:00}", year, month, lastDay);
            }
        }
    }
}
