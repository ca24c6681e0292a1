/*
 * Manages Device_Tbl rows in a window with a data grid, where the user can register, edit and
 * delete them. The constructor disables each device-type combo item whose menu key is missing from
 * App.ActiveResult.headerSerialResult.MenuList, then queues the load of all rows. The grid and the
 * DeviceList field share one list. Registering reloads that list from Device_Tbl.SelectAll,
 * editing changes the selected object in place, and deleting removes the object from the list;
 * each then rebinds the grid. Selecting a row copies its values into the text boxes and type
 * combo, and the register and edit buttons read those controls back.
 */
using BraveDor.Model;
using BraveDor.Sources;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CollectionView = System.Windows.Data.CollectionView;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Key = System.Windows.Input.Key;
using Window = System.Windows.Window;

namespace BraveDor.Windows.Device
{
    /// <summary>
    /// Interaction logic for Windows/Device/RegisterDeviceFrm
    /// </summary>
    public partial class RegisterDeviceFrm : BelroroWindow
    {
        /// <summary>
        /// The same list instance the grid is bound to, so changes to its objects and removals
        /// appear after a rebind. It stays null until the queued load in the constructor has run,
        /// or for good if SelectAll throws there, and BtnReg_Click refuses to register while it is
        /// null.
        /// </summary>
        private System.Collections.Generic.List<Device_Tbl> DeviceList;
        public RegisterDeviceFrm()
        {
            InitializeComponent();
            // A brand item stays enabled only when its key is in MenuList of the active result. A
            // disabled item cannot be picked by the user, so a device of that type cannot be
            // registered or switched to from this window.
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("\u200CBioStar_Device"))
            {
                cbiBioStar.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("ZK_Device"))
            {
                cbiZK.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Pishgaman_Device"))
            {
                cbiPishgaman.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("JahanGostar_Device"))
            {
                cbiJahanGostar.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Anvis_Device"))
            {
                cbiAnvis.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("FK_Device"))
            {
                cbiFK.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_Timax_Device"))
            {
                cbiZenlazaTimax.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FP_Device"))
            {
                cbiZenlazaFP.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FD_Device"))
            {
                cbiZenlazaFD.IsEnabled = false;
            }
            if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_T304F_Device"))
            {
                cbiZenlazaFR602.IsEnabled = false;
            }
            // The load is queued at Background priority so the constructor returns and the window
            // can appear before the database is read. The lambda runs later on the dispatcher's
            // thread, which it needs in order to set the grid's ItemsSource.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
            {
                try
                {
                    DeviceList = Device_Tbl.SelectAll();
                    dgrDevices.ItemsSource = DeviceList;
                }
                catch (System.Exception x)
                {
                    // On failure DeviceList is not assigned and stays null, so registering keeps
                    // failing until the window is reopened.
                    BelroroUtils.ErrorHandler.ErrorHandle(x, true);
                }
            }));
        }

        #region Event Handler

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window at once; anything typed but not registered or edited is
            // discarded.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// empty all fields
        /// </summary>
        private void EmptyFields()
        {
            tbxDevName.Text = "";
            tbxDevIP.Text = "";
            tbxDevNo.Text = "";
            tbxDevPass.Text = "";
            // Clearing the selection raises DgrDevices_SelectionChanged, which does nothing
            // because SelectedItem is then null.
            dgrDevices.SelectedIndex = -1;
        }

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            // The password is the only input allowed to be empty. The number and port are only
            // checked for presence here; a non-numeric value makes int.Parse throw below and ends
            // in the catch's failure message.
            if (string.IsNullOrEmpty(tbxDevName.Text) ||
                string.IsNullOrEmpty(tbxDevIP.Text) ||
                string.IsNullOrEmpty(tbxDevPort.Text) ||
                string.IsNullOrEmpty(tbxDevNo.Text)||
                cbxDevType.SelectedIndex==-1)
            {
                new PersianMessageBox().Show("لطفا موارد نام، شماره، آی پی و پورت را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            // Names are compared exactly, case and spaces included, against the list loaded in
            // memory; until that list has loaded nothing is registered.
            if (DeviceList == null)
            {
                new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                return;
            }
            // Any existing row with exactly the same name blocks the insert, whatever its IP or
            // number.
            if (DeviceList.Where(r => r.DName == tbxDevName.Text).FirstOrDefault() != null)
            {
                new PersianMessageBox().Show("نام دستگاه وارد شده تکراری است.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            // The rows shown in the grid are counted against the allowed DeviceCount. For example,
            // with DeviceCount 5 and five rows listed, a sixth device is refused.
            if (dgrDevices.Items.Count >= App.ActiveResult.headerSerialResult.DeviceCount)
            {
                new PersianMessageBox().Show("تعداد دستگاه های ثبت شده بیشتر از حد مجاز می باشد.\n" +
                    " برای افزایش تعداد دستگاه با پشتیبانی تماس بگیرید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                // DType stores the combo index plus one: the first item, index 0, is saved as 1,
                // the third as 3.
                Device_Tbl device = new Device_Tbl
                {
                    DName = tbxDevName.Text,
                    DNumber = int.Parse(tbxDevNo.Text),
                    IP = tbxDevIP.Text,
                    DType = cbxDevType.SelectedIndex + 1,
                    Port = int.Parse(tbxDevPort.Text),
                    Pass = tbxDevPass.Text
                };
                bool result = Device_Tbl.Insert(device);
                if (result)
                {
                    // After the insert the whole list is read again from the database, so the grid
                    // and later duplicate and count checks use the rows as stored.
                    dgrDevices.ItemsSource = null;
                    DeviceList = Device_Tbl.SelectAll();
                    dgrDevices.ItemsSource = DeviceList;

                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (System.Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void BtnEdi_Click(object sender, RoutedEventArgs e)
        {
            if (dgrDevices.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا دستگاه مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbxDevName.Text) ||
                string.IsNullOrEmpty(tbxDevIP.Text) ||
                string.IsNullOrEmpty(tbxDevPort.Text) ||
                string.IsNullOrEmpty(tbxDevNo.Text) ||
                cbxDevType.SelectedIndex == -1)
            {
                new PersianMessageBox().Show("لطفا موارد نام، شماره، آی پی و پورت را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                // The selected object is the one held in DeviceList, so setting its properties
                // changes the list directly, and no reload is needed after Update.
                Device_Tbl device = dgrDevices.SelectedItem as BraveDor.Model.Device_Tbl;
                device.DName = tbxDevName.Text;
                device.DNumber = int.Parse(tbxDevNo.Text);
                device.IP = tbxDevIP.Text;
                device.DType = cbxDevType.SelectedIndex + 1;
                device.Port = int.Parse(tbxDevPort.Text);
                device.Pass = tbxDevPass.Text;

                bool result = Device_Tbl.Update(device);
                if (result)
                {
                    // ItemsSource is set to null and back to the same list so the grid rebuilds
                    // its rows. List<T> raises no change notification, and assigning the identical
                    // instance alone would not redraw the edited values.
                    dgrDevices.ItemsSource = null;
                    dgrDevices.ItemsSource = DeviceList;
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (System.Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (dgrDevices.SelectedItem != null)
            {
                Device_Tbl device = dgrDevices.SelectedItem as BraveDor.Model.Device_Tbl;
                if (device != null)
                {
                    // Deletion runs only after the user answers Yes; answering No ends the handler
                    // with nothing changed.
                    if (new PersianMessageBox().Show("آیا مایل به حذف دستگاه  " + device.DName + "  هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                    {
                        // The row is deleted by its ID. On success the object is removed from the
                        // in-memory list instead of reloading, and the grid is rebound the same
                        // way as after an edit.
                        if (Device_Tbl.Delete(device.ID))
                        {
                            dgrDevices.ItemsSource = null;
                            DeviceList.Remove(device);
                            dgrDevices.ItemsSource = DeviceList;

                            EmptyFields();
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        }
                        else
                        {
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                    }
                }
            }
            else
            {
                new PersianMessageBox().Show("لطفا دستگاه مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
            }
        }

        /// <summary>
        /// get data from grid to fill fields
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgrDevices_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem is null when EmptyFields clears the selection or the grid is rebound,
            // and in that case the fields are left as they are.
            if (dgrDevices.SelectedItem != null)
            {
                Device_Tbl device = dgrDevices.SelectedItem as BraveDor.Model.Device_Tbl;
                if (device != null)
                {
                    tbxDevName.Text = device.DName;
                    tbxDevNo.Text = device.DNumber.ToString();
                    tbxDevIP.Text = device.IP;
                    // DType is the combo box index plus one, as Device_Tbl.TypeName reads it
                    // (ZK = 1), so the order of the items in the XAML is what
                    // the saved value means; reordering or inserting items would change the brand
                    // of every stored device.
                    cbxDevType.SelectedIndex = device.DType - 1;
                    tbxDevPort.Text = device.Port.ToString();
                    tbxDevPass.Text = device.Pass;
                }
            }
        }

        #endregion Event Handler

        /// <summary>
        /// Clears the inputs and the selection so the next entry starts blank; registering does not
        /// depend on a selected row.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            EmptyFields();
        }
    }
}
