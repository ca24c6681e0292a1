/*
 * Connects to a Timax device over UDP through a CCommands instance and, once connected, downloads
 * attendance logs for an optional date range into a chosen text file. A device is picked from the
 * Timax rows of the device table, which fill the IP, port, number and password boxes, though only
 * IP and port are read later. The CCommands object is created on the first connect and kept until
 * a failed connect or Disconnect clears it; the log download reuses it. The connected flag can
 * also be set by the device-connection callback, which then shows the device IP in a message.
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
using TimaxDev;
using System.Windows.Controls;
using BraveDor.Sources;

namespace BraveDor.Windows.Device
{
    public partial class ConnectToVTimaxFrm : BelroroWindow
    {
        /// <summary>
        /// Set by a successful connect and also by TcpServerDeviceConnection; Disconnect acts only
        /// when it is true.
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// Holds the full table, but only the Timax rows are bound to the combo box.
        /// </summary>
        private List<Device_Tbl> DeviceList;
        /// <summary>
        /// Created once on the first connect with the port and the callback below; set back to null
        /// by a failed connect and by Disconnect, so the next connect builds a new one.
        /// </summary>
        private CCommands Commander = null;
        public string FileName { get; set; }
        public int MachineNumber { get; set; }

        public ConnectToVTimaxFrm()
        {
            InitializeComponent();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    DeviceList = Device_Tbl.SelectAll();
                    cbxDev.ItemsSource = DeviceList.Where(r => r.DType == (int)DType.Timax).ToList();
                }
                catch (Exception ex) { ErrorHandler.ErrorHandle(ex); }
            }));
        }

        private void Window_Closing(object sender, CancelEventArgs e) { Disconnect(); }

        private void Window_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) { this.Close(); } }

        /// <summary>
        /// Callback passed to CCommands; it reacts only to a "Device Connected: " message arriving
        /// while not yet connected, and queues its message box on the application dispatcher
        /// instead of showing it directly.
        /// </summary>
        private void TcpServerDeviceConnection(string Msg)
        {
            if (connected == false && Msg.Contains("Device Connected: "))
            {
                connected = true;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    try
                    {
                        // Removes the 18 characters of the "Device Connected: " prefix, leaving
                        // the text that follows it.
                        string IP = Msg.Remove(0, 18);
                        new PersianMessageBox().Show("ارتباط برقرار شد" + "\n آی پی دستگاه : " + IP, "پیام", PMBButtons.OK, PMBIcons.None);
                    }
                    catch (Exception ex) { ErrorHandler.ErrorHandle(ex); }
                }));
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) { Close(); }

        private void CbxDev_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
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
            // Only the IP is required before connecting; a missing or non-numeric port throws
            // inside the try when the commander is first created, and the catch handles it.
            if (string.IsNullOrEmpty(tbxDevIP.Text)) { new PersianMessageBox().Show("لطفا آی پی مورد نظر را وارد نمایید", "پیام", PMBButtons.OK, PMBIcons.Information); return; }
            tbkStatus.Text = "در حال اتصال ... لطفا منتظر بمانید";
            // Called so the status text is drawn before the connect work runs on the UI thread.
            Utils.UpdateUI();
            this.Cursor = Cursors.Wait;
            try
            {
                // The port is passed reduced by one, so port 5005 becomes 5004; an existing
                // commander is reused, and the port box is then not read again.
                if (Commander == null) { Commander = new CCommands(Convert.ToInt16(tbxDevPort.Text) - 1, null, null, TcpServerDeviceConnection); }
                // The UDP check runs when the protocol is switched and whenever UDP is not ready, so
                // a failed attempt is checked again on the next click.
                if (CCommands.Protocol != CUDP.ProtocolType.UDP || !Commander.udp_is_initialized)
                {
                    CCommands.Protocol = CUDP.ProtocolType.UDP;
                    if (!Commander.udp_is_initialized) { tbkStatus.Text = "خطا در اتصال با دستگاه!"; this.Cursor = Cursors.Arrow; new PersianMessageBox().Show("خطا در ارتباط با دستگاه", "خطا", PMBButtons.OK, PMBIcons.Error); return; }
                }
                // Reached when UDP was already active and initialized or became so here; it
                // enables the log controls.
                connected = true;
                gbxSettings.IsEnabled = true;
                btnDisconnect.IsEnabled = true;
                tbkStatus.Text = "اتصال با موفقیت انجام شد";
                new PersianMessageBox().Show("ارتباط با موفقیت انجام شد", "پیام", PMBButtons.OK, PMBIcons.Notification);
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // Any exception drops the commander, so the next click builds a new one with the
                // current port.
                Commander = null;
                connected = false;
                this.Cursor = Cursors.Arrow;
                gbxSettings.IsEnabled = false;
                btnDisconnect.IsEnabled = false;
                tbkStatus.Text = "خطا در اتصال با دستگاه!";
                ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام ارتباط با دستگاه خطا رخ داده است.");
            }
        }

        private void BtnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            tbkStatus.Text = "اتصال قطع شد";
            Disconnect();
        }

        /// <summary>
        /// Releases the commander reference and resets the controls; no CCommands call is made, and
        /// the Connect button stays enabled throughout.
        /// </summary>
        private void Disconnect()
        {
            if (connected)
            {
                try
                {
                    Commander = null;
                    connected = false;
                    gbxSettings.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    new PersianMessageBox().Show("قطع ارتباط با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
                catch (Exception ex) { ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام قطع ارتباط با دستگاه خطا رخ داده است."); }
            }
        }

        private void BtnGetInfo_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tbxAddress.Text))
            {
                this.Cursor = Cursors.Wait;
                // An empty picker leaves DateTime.MinValue, which is passed to GetLogData as is.
                DateTime BDate = DateTime.MinValue; DateTime EDate = DateTime.MinValue;
                if (!string.IsNullOrEmpty(pdpBDate.DateString)) { BDate = pdpBDate.Date; }
                if (!string.IsNullOrEmpty(pdpEDate.DateString)) { EDate = pdpEDate.Date; }
                List<string> RFLogsStrings; int RecordCountReadFromFile;
                try
                {
                    // The date range, IP and port are read again on each call, not taken from the
                    // connect step; a success that returns zero lines is treated like a failure
                    // and shows the network-settings error.
                    if (Commander.GetLogData(false, BDate, EDate, tbxDevIP.Text, Convert.ToInt16(tbxDevPort.Text), true, 5000, 5, out RFLogsStrings, 0, out RecordCountReadFromFile) == CUDP.ResultCode.SUCCESS)
                    {
                        if (RFLogsStrings.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(tbxAddress.Text))
                            {
                                try
                                {
                                    // WriteAllLines replaces any existing file; a write failure,
                                    // or an exception from OpenFileFrm, is shown as a generic save
                                    // error.
                                    File.WriteAllLines(tbxAddress.Text, RFLogsStrings);
                                    new PersianMessageBox().Show("ورود و خروج ها با موفقیت ذخیره شد.", "پیام", PMBButtons.OK, PMBIcons.None);
                                    OpenFileFrm openFirm = new OpenFileFrm(pdpBDate.DateString, pdpEDate.DateString, tbxAddress.Text);
                                    openFirm.ShowDialog();
                                }
                                catch { new PersianMessageBox().Show("ثبت اطلاعات با موفقیت انجام نشد.", "خطا", PMBButtons.OK, PMBIcons.Error); }
                            }
                        }
                        else { new PersianMessageBox().Show("ثبت اطلاعات با موفقیت انجام نشد\nلطفا تنظیمات شبکه خود را بررسی کنید", "خطا", PMBButtons.OK, PMBIcons.Error); }
                    }
                    else { new PersianMessageBox().Show("ثبت اطلاعات با موفقیت انجام نشد\nلطفا تنظیمات شبکه خود را بررسی کنید", "خطا", PMBButtons.OK, PMBIcons.Error); }
                }
                catch (Exception ex) { this.Cursor = Cursors.Arrow; ErrorHandler.ErrorHandleCustomMessage(ex, "هنگام دریافت اطلاعات خطا رخ داده است."); }
            }
            else { new PersianMessageBox().Show("مسیر فایل را مشخص کنید.", "اخطار", PMBButtons.OK, PMBIcons.Warning); }
            // The cursor is reset on every path, an exception from GetLogData or the port
            // conversion included.
            this.Cursor = Cursors.Arrow;
        }

        private void BtnBrows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only picks the path; nothing is written until BtnGetInfo_Click.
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

        private void PdpBDate_SelectedDateChange(object sender, SelectionChangedEventArgs e)
        {
            // As in the face window, an empty end date becomes the last day of the begin date's
            // Persian month, zero-padded as year/MM/dd.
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
