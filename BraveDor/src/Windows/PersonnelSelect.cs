using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using BraveDor.Model;
using BraveDor.Sources;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for PersonnelSelect.xaml
    /// </summary>
    public partial class PersonnelSelect : BelroroWindow
    {
        public PersonnelSelect(List<Personnel_Tbl> pList)
        {
            InitializeComponent();
            lbxPersonnel.ItemsSource = pList;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return)
                Close();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ChxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (lbxPersonnel.ItemsSource != null && lbxPersonnel.ItemsSource is List<Personnel_Tbl>)
            {
                foreach (var item in (lbxPersonnel.ItemsSource as List<Personnel_Tbl>))
                {
                    item.Selected = true;
                }
                List<Personnel_Tbl> list = lbxPersonnel.ItemsSource as List<Personnel_Tbl>;
                lbxPersonnel.ItemsSource = null;
                lbxPersonnel.ItemsSource = list;
            }
        }

        private void ChxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (lbxPersonnel.ItemsSource != null && lbxPersonnel.ItemsSource is List<Personnel_Tbl>)
            {
                foreach (var item in (lbxPersonnel.ItemsSource as List<Personnel_Tbl>))
                {
                    item.Selected = false;
                }
                List<Personnel_Tbl> list = lbxPersonnel.ItemsSource as List<Personnel_Tbl>;
                lbxPersonnel.ItemsSource = null;
                lbxPersonnel.ItemsSource = list;
            }
        }

        private void LbxPersonnel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Personnel_Tbl currentItem = lbxPersonnel.SelectedItem as Personnel_Tbl;
            if(currentItem != null)
            {
                currentItem.Selected = !currentItem.Selected;
            }
            var list = lbxPersonnel.ItemsSource as List<Personnel_Tbl>;
            lbxPersonnel.ItemsSource = null;
            lbxPersonnel.ItemsSource = list;
        }

        private void BtnSellAll_Click(object sender, RoutedEventArgs e)
        {
            chxSelectAll.IsChecked = !chxSelectAll.IsChecked;
        }
    }
}
