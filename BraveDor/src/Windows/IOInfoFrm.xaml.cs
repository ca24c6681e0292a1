/*
 * Lets a user record, edit, delete and browse the entry and exit records of one person over a date
 * range. The constructor queues a load of every person and every record into two in-memory lists.
 * Displaying filters IOInfoList by the selected person and range instead of querying again.
 * Register and edit check the input fields, write through IOInfo_Tbl, then call
 * DisplayIOInfoByDate to rebuild the grid. Register reloads the whole list first, while delete
 * removes the row from the list locally. Selecting a grid row copies it back into the inputs and
 * fills a second grid with the shown records that share its date.
 */
using DorlaVia;
using BraveDor.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for IOInfoFrm.xaml
    /// </summary>
    public partial class IOInfoFrm : Sources.BelroroWindow
    {
        /// <summary>
        /// Every person, loaded once; the combo box and IOInfo_Tbl.PersonnelList share this same
        /// list instance.
        /// </summary>
        List<Personnel_Tbl> PersonnelList;
        /// <summary>
        /// In-memory copy of all records, used for filtering, duplicate checks and deletions; it is
        /// null until the constructor's queued load has run.
        /// </summary>
        List<IOInfo_Tbl> IOInfoList;

        public IOInfoFrm()
        {
            InitializeComponent();

            // The load is queued at Background priority, so the window can finish showing first.
            // Both lists stay null until this runs, and any exception goes to the shared error
            // handler instead of escaping the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    PersonnelList = Personnel_Tbl.SelectAll();
                    cbxSelPersonnel.ItemsSource = PersonnelList;
                    cbxSelPersonnel.DisplayMemberPath = "SearchName";
                    IOInfoList = IOInfo_Tbl.SelectAll();
                    IOInfo_Tbl.PersonnelList = PersonnelList;
                }
                catch (Exception ex)
                {
                    BelroroUtils.ErrorHandler.ErrorHandle(ex, true);
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) this.Close();
        }

        /// <summary>
        /// Clears only the date and time inputs; the selected person and the range pickers are
        /// kept, so the next entry or display reuses them.
        /// </summary>
        private void EmptyFields()
        {
            tpiBTime.Text = "";
            tpiETime.Text = "";
            pdpDate.DateString = "";
        }

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Binds the grid to the selected person's records whose IODate lies in the inclusive range
        /// pdpBDate..pdpEDate, parsing each string with GetPersianDate for comparison. When either
        /// end of the range is empty, the single date pdpDate becomes both ends. With insert set
        /// and pdpDate outside a full range, the range collapses to that day so a just-added record
        /// is shown. For example, 1402/07/01..1402/07/30 with pdpDate 1402/08/05 becomes
        /// 1402/08/05..1402/08/05.
        /// </summary>
        private void DisplayIOInfoByDate(bool insert = false)
        {
            bool dtValid = false;
            if (string.IsNullOrEmpty(pdpBDate.DateString) || string.IsNullOrEmpty(pdpEDate.DateString))
            {
                if (!string.IsNullOrEmpty(pdpDate.DateString))
                {
                    dtValid = true;
                    pdpBDate.DateString = pdpDate.DateString;
                    pdpEDate.DateString = pdpDate.DateString;
                }
            }
            else
            {
                // Without insert, an existing full range is used as it stands.
                if (insert)
                {
                    dtValid = true;
                    if (pdpDate.Date < pdpBDate.Date || pdpDate.Date > pdpEDate.Date)
                    {
                        // Both Date and DateString are set because the comparisons here read Date,
                        // while the filter below parses DateString.
                        pdpBDate.Date = pdpDate.Date;
                        pdpEDate.Date = pdpDate.Date;
                        pdpBDate.DateString = pdpDate.DateString;
                        pdpEDate.DateString = pdpDate.DateString;
                    }
                }
                else
                {
                    dtValid = true;
                }
            }

            // dtValid is still false only when a range end and pdpDate are both empty, which leads
            // to the reminder message.
            if (cbxSelPersonnel.SelectedIndex != -1 && dtValid)
            {
                if (pdpEDate.Date < pdpBDate.Date)
                {
                    new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                int PID = (cbxSelPersonnel.SelectedItem as Personnel_Tbl).ID;
                var bd = BelroroUtils.PersianDate.GetPersianDate(pdpBDate.DateString, '/');
                var ed = BelroroUtils.PersianDate.GetPersianDate(pdpEDate.DateString, '/');
                dgrIOInfo.ItemsSource = null;
                dgrIOInfo.ItemsSource = IOInfoList.Where(r => r.PersonnelID == PID && bd <= BelroroUtils.PersianDate.GetPersianDate(r.IODate, '/') && ed >= BelroroUtils.PersianDate.GetPersianDate(r.IODate, '/')).ToList();
                // The sort is added to the default view of the freshly built list, ordering the
                // rows by the IODate string as stored.
                ICollectionView dataView = CollectionViewSource.GetDefaultView(dgrIOInfo.ItemsSource);
                dataView.SortDescriptions.Add(new SortDescription("IODate", ListSortDirection.Ascending));
                dataView.Refresh();

                // An empty result is reported to the user, but the grid stays bound to the empty
                // list.
                if (dgrIOInfo.ItemsSource == null || dgrIOInfo.Items.Count == 0)
                {
                    new PersianMessageBox().Show("برای این شخص هیچ ورود خروجی ثبت نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
            }
            else
            {
                new PersianMessageBox().Show("لطفا شخص و تاریخ های مورد نظر را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Information);
            }
        }

        /// <summary>
        /// Adds a record only after every field is filled and the exit time is not earlier than the
        /// entry time.
        /// </summary>
        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(pdpDate.DateString) || string.IsNullOrEmpty(tpiBTime.Text) || string.IsNullOrEmpty(tpiETime.Text) || (cbxSelPersonnel.SelectedIndex == -1))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (tpiETime.Time < tpiBTime.Time)
            {
                new PersianMessageBox().Show("زمان خروج نباید کمتر از زمان ورود باشد.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                var data = new IOInfo_Tbl()
                {
                    PersonnelID = (cbxSelPersonnel.SelectedItem as Personnel_Tbl).ID,
                    IODate = pdpDate.DateString,
                    BeginTime = tpiBTime.Text,
                    EndTime = tpiETime.Text,
                    Aversion = true
                };

                // A duplicate means an exact string match on person, date, begin time and end time
                // against the in-memory list.
                var duplicate = IOInfoList.Where(r => r.PersonnelID == data.PersonnelID && r.IODate == data.IODate && r.BeginTime == data.BeginTime && r.EndTime == data.EndTime).FirstOrDefault();
                if (duplicate != null)
                {
                    new PersianMessageBox().Show("چنین ورود خروجی قبلا ثبت شده است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    return;
                }

                // After a successful insert, the whole list is reloaded instead of adding data
                // locally. The grid is then redrawn with insert set, so the new record's date
                // falls inside the shown range.
                if (IOInfo_Tbl.Insert(data))
                {
                    IOInfoList = IOInfo_Tbl.SelectAll();
                    DisplayIOInfoByDate(true);
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Saves the grid's selected record with the current field values after the same fill check
        /// as register; no duplicate check is made here.
        /// </summary>
        private void BtnEdi_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(pdpDate.DateString) || string.IsNullOrEmpty(tpiBTime.Text) || string.IsNullOrEmpty(tpiETime.Text) || (cbxSelPersonnel.SelectedIndex == -1))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            if (dgrIOInfo.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا سطر مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return;
            }

            try
            {
                // The values are written onto the object held in IOInfoList, so the in-memory list
                // shows the edit without a reload.
                var data = dgrIOInfo.SelectedItem as IOInfo_Tbl;
                data.PersonnelID = (cbxSelPersonnel.SelectedItem as Personnel_Tbl).ID;
                data.IODate = pdpDate.DateString;
                data.BeginTime = tpiBTime.Text;
                data.EndTime = tpiETime.Text;
                data.Aversion = true;

                if (IOInfo_Tbl.Update(data))
                {
                    // insert is false here, so a record whose date moves outside the shown range
                    // drops out of the grid.
                    DisplayIOInfoByDate(false);
                    EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        /// <summary>
        /// Deletes the selected record after a Yes/No confirmation; choosing No or closing the box
        /// leaves everything as it is.
        /// </summary>
        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (dgrIOInfo.SelectedItem != null)
            {
                var data = dgrIOInfo.SelectedItem as IOInfo_Tbl;
                if (data != null && new PersianMessageBox().Show("آیا مایل به حذف این ورود خروج هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Warning) == PMBResult.Yes)
                    if (IOInfo_Tbl.Delete(data.ID))
                    {
                        // The grid is unbound before the record leaves IOInfoList, and the view is
                        // then rebuilt from the shortened list.
                        dgrIOInfo.ItemsSource = null;
                        IOInfoList.Remove(data);
                        DisplayIOInfoByDate();
                        EmptyFields();
                        new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            else
            {
                new PersianMessageBox().Show("لطفا مجوز مورد نظر را انتخاب نمایید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
            }
        }

        /// <summary>
        /// Copies the selected record into the inputs for editing, and lists in the second grid
        /// every shown record with the same Date value.
        /// </summary>
        private void DgrIOInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgrIOInfo.SelectedItem != null)
            {
                var data = dgrIOInfo.SelectedItem as IOInfo_Tbl;

                if (data != null)
                {
                    pdpDate.DateString = data.IODate;
                    tpiBTime.Text = data.BeginTime;
                    tpiETime.Text = data.EndTime;
                    // Selects the person by item, as PermissionFrm does.
                    cbxSelPersonnel.SelectedItem = PersonnelList.Where(r => r.ID == data.PersonnelID).FirstOrDefault();
                    dgrIOInfoSel.ItemsSource = null;
                    // The cast holds because DisplayIOInfoByDate binds the grid only to a List
                    // built by ToList, or to null, in which case nothing is selected.
                    dgrIOInfoSel.ItemsSource = (dgrIOInfo.ItemsSource as List<IOInfo_Tbl>).Where(r => r.Date == data.Date).ToList();
                }
            }
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            EmptyFields();
        }

        private void BtnDisplay_Click(object sender, RoutedEventArgs e)
        {
            DisplayIOInfoByDate();
        }

        private void PdpBDate_SelectedDateChange(object sender, SelectionChangedEventArgs e)
        {
            // Only fills an empty end date, setting it to the last day of the start month, so an
            // end chosen by the user is never replaced. For example, 1402/07/10 gives 1402/07/30.
            if (string.IsNullOrEmpty(pdpEDate.DateString))
            {
                var y = BelroroUtils.PersianDate.GetYear(pdpBDate.Date);
                var m = BelroroUtils.PersianDate.GetMonth(pdpBDate.Date);
                var d = BelroroUtils.PersianDate.GetLastDayOfMonth(y, m);
                // Zero-padded as the date picker writes it, for example 1402/07/30.
                pdpEDate.DateString = y.ToString()+"/"+m.ToString().PadLeft(2, '0')+"/"+d.ToString().PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Colours each row as it is created: rows with Aversion set are YellowGreen, other rows
        /// without an end time are DarkOrange, and the rest are Gainsboro. Records saved from this
        /// form set Aversion, so they show YellowGreen.
        /// </summary>
        private void DgrIOInfo_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                var item = e.Row.Item as IOInfo_Tbl;
                if (item != null)
                {
                    if(item.Aversion)
                        e.Row.Background = Brushes.YellowGreen;
                    else if (string.IsNullOrEmpty(item.EndTime))
                        e.Row.Background = Brushes.DarkOrange;
                    else
                        e.Row.Background = Brushes.Gainsboro;
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, true);
            }
        }
    }
}
