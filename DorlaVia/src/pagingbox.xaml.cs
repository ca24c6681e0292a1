/*
 * Drives paging for a list by keeping the current page, the last page and the rows per page, and
 * raising events so the caller can reload data. Setting TotalCount recomputes LastPage from the
 * current page size. The navigation buttons and the page-number box move PageNumber within 1 to
 * LastPage and raise PageChanged, while the page-size combo raises PageCountChanged. A new page
 * size does not recompute LastPage by itself, so TotalCount must be set again after it.
 * ExcelReport exports a DataGrid and returns a status message.
 */
using BelroroUtils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for PagingBox.xaml
    /// </summary>
    public partial class PagingBox : UserControl
    {
        private static Regex regex = new Regex("[^0-9]+");
        int LastPage=1;
        int pagenumber=1;
        /// <summary>
        /// Page size. Null means everything fits on one page, so LastPage is 1.
        /// </summary>
        int? rowperpage=30;
        /// <summary>
        /// Set while the combo is changed from code, so its SelectionChanged handler does nothing.
        /// </summary>
        bool Changing;

        public event RoutedEventHandler ExcelClicked;
        public event RoutedEventHandler PageChanged;
        public event RoutedEventHandler PageCountChanged;

        public PagingBox()
        {
            InitializeComponent();
        }
        
        int totalcount;
        public int TotalCount
        {
            get { return totalcount; }
            set
            {
                totalcount = value;
                CalculatePageCount(value);
            }
        }
        public int? RowPerPage
        {
            get { return rowperpage; }
        }
        public void SetRowPerPageToAll() 
        {
            Changing = true;
            rowperpage = null;
            // Selects the last combo item to match the null page size. PageCountChanged is not
            // raised, and LastPage keeps its value until TotalCount is set again.
            cbxRowPerPage.SelectedIndex = cbxRowPerPage.Items.Count - 1;
            Changing = false;
        }

        private void CalculatePageCount(int value)
        {
            if (rowperpage!=null)
            {
                // Ceiling division: 95 rows at 30 per page gives 3 full pages plus 5 rows, so
                // LastPage is 4. Zero rows give 0.
                LastPage = value / (int)rowperpage;
                if ((value%((int)rowperpage))>0)
                    LastPage++;
                tbkPageCount.Text = "صفحات : "+LastPage.ToString()+"  ";
            }
            else
            {
                LastPage = 1;
                tbkPageCount.Text = "صفحات : " + "1" + "  ";
            }
        }

        public int PageNumber
        {
            get
            {
                return pagenumber;
            }
            set
            {
                pagenumber=value;
                tbxPageNumber.Text = value.ToString();
            }
        }

        public Visibility ShowExcel
        {
            get
            {
                return btnExcel.Visibility;
            }
            set
            {
                btnExcel.Visibility = value;
            }
        }
        public Visibility ShowCount
        {
            get
            {
                return stkCount.Visibility;
            }
            set
            {
                stkCount.Visibility = value;
            }
        }
        /// <summary>
        /// An empty grid returns a no-data message. Otherwise ExportToExcel is tried on ItemsSource
        /// as a List&lt;T&gt;. If its Result is false, ExportToExcel2 is tried and its return value
        /// is compared with one enum member. An exception or a failed fallback gives the failure
        /// message.
        /// </summary>
        public string ExcelReport<T,U>(DataGrid dg) where T:class where U:List<T>
        {
            try
            {
                if (dg.Items.Count == 0)
                    return "برای گزارش اطلاعاتی ثبت نشده است.";
                ExportToExcel<T, U> exel = new ExportToExcel<T, U>(dg.ItemsSource as List<T>, dg.Columns);
                exel.GenerateReport();
                if (exel.Result)
                    return "گزارش با موفقیت ایجاد شد.";
                else
                {
                    if (ExportToExcel2.ExportToExcl<T>(dg) == ExportToExcel2.RertunValues.ریرایش_شد)
                        return "گزارش با موفقیت ایجاد شد.";
                }
            }
            catch (Exception)
            {
            }
            return "عملیات با موفقیت انجام نشد.";
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            if (ExcelClicked!=null)
                ExcelClicked(this, null);
        }
        private void ChangePage() 
        {
            // Rewrites the box from PageNumber and raises PageChanged with null arguments, so
            // callers set PageNumber first.
            tbxPageNumber.Text = PageNumber.ToString();
            if (PageChanged!=null)
                PageChanged(this, null);
        }
        private void btnLastPage_Click(object sender, RoutedEventArgs e)
        {
            PageNumber = LastPage;
            ChangePage();
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (PageNumber < LastPage)
            {
                PageNumber++;
                ChangePage();
            }
        }

        private void btnPrePage_Click(object sender, RoutedEventArgs e)
        {
            if (PageNumber > 1)
            {
                PageNumber--;
                ChangePage();
            }
        }

        private void btnFirstPage_Click(object sender, RoutedEventArgs e)
        {
            PageNumber = 1;
            ChangePage();
        }

        private void cbxRowPerPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded skips selection changes raised while the XAML loads, and Changing skips
            // changes made from code.
            if (this.IsLoaded && !Changing)
            {
                PageNumber = 1;
                tbxPageNumber.Text = PageNumber.ToString();
                // An item without a Tag stands for all rows. Other items carry the page size as
                // text.
                if ((cbxRowPerPage.SelectedItem as ComboBoxItem).Tag == null)
                    rowperpage = null;
                else
                    rowperpage = int.Parse((cbxRowPerPage.SelectedItem as ComboBoxItem).Tag.ToString());
                if (PageCountChanged!=null)
                    PageCountChanged(this, null);
            }
            
        }

        private void tbxPageNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.IsLoaded)
                {
                    int i=0;
                    // Empty or non-numeric text throws and is swallowed. A number outside 1 to
                    // LastPage is ignored, so with LastPage 4, typing 7 leaves PageNumber
                    // unchanged while the box shows 7.
                    i = int.Parse(tbxPageNumber.Text);
                    if (i > 0 && i <= LastPage)
                    {
                        PageNumber = i;
                        ChangePage();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void tbxPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Blocks typed non-digits. Text that reaches the box another way changes the page
                // only if it parses as an int.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
