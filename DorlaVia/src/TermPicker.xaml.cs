/*
 * Lets the user pick a year and a term, with years drawn from the shared static YearList and terms
 * from whatever ItemsSource the host binds. The year starts at the current Persian calendar year.
 * SelectedYear writes the year combo under the Changing flag so the combo's own handler does not
 * feed the value back, and it raises YearSelectionChanged. Term changes are passed on as
 * SelectionChanged with the original event args.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for TermPicker.xaml
    /// </summary>
    public partial class TermPicker : UserControl
    {
        /// <summary>
        /// Shared by every instance and read in the constructor, so it must be filled before any
        /// TermPicker is created. Reassigning it later does not reach existing pickers.
        /// </summary>
        public static List<int> YearList;
        public event SelectionChangedEventHandler SelectionChanged;
        public event SelectionChangedEventHandler YearSelectionChanged;
        private int year;
        public int SelectedYear
        {
            get { return year; }
            set
            {
                // Setting the same year again does nothing and raises no event.
                if (value != year)
                {
                    Changing = true;
                    year = value;
                    cbxYear.SelectedItem = value;
                    YearSelectionChanged?.Invoke(this, null);
                    Changing = false;
                }
            }
        }
        public IEnumerable ItemsSource { get { return cbxTermName.ItemsSource; } set { cbxTermName.ItemsSource = value; } }
        public string SelectedValuePath { get { return cbxTermName.SelectedValuePath; } set { cbxTermName.SelectedValuePath = value; } }
        public string DisplayMemberPath { get { return cbxTermName.DisplayMemberPath; } set { cbxTermName.DisplayMemberPath = value; } }
        public object SelectedValue { get { return cbxTermName.SelectedValue; } set { cbxTermName.SelectedValue = value; } }
        public object SelectedItem { get { return cbxTermName.SelectedItem; } set { cbxTermName.SelectedItem = value; } }
        public int SelectedIndex { get { return cbxTermName.SelectedIndex; } set { cbxTermName.SelectedIndex = value; } }
        /// <summary>
        /// Reads a property named Name from the selected term by reflection, and is null when no
        /// term is selected.
        /// </summary>
        public string Text { get { return cbxTermName.SelectedItem?.GetType().GetProperty("Name").GetValue(cbxTermName.SelectedItem).ToString(); } }
        public string BeginDatePath { get; set; } = "BeginDateStr";
        public string EndDatePath { get; set; } = "EndDateStr";
        public bool DisplayTerm
        {
            get { return cbxTermName.Visibility == Visibility.Visible; }
            set { cbxTermName.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed; }
        }
        public bool DisplayYear
        {
            get { return cbxYear.Visibility == Visibility.Visible; }
            set { cbxYear.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed; }
        }
        bool Changing;
        public TermPicker()
        {
            InitializeComponent();
            cbxYear.ItemsSource = YearList;
            // If YearList lacks this year, the year combo shows no selection while SelectedYear
            // still returns it.
            SelectedYear = BelroroUtils.PersianDate.GetPersianYear(DateTime.Now);
        }

        private void cbxTermName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        private void cbxYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Changing)
            {
                // Before the control is loaded, a combo change is not copied back into
                // SelectedYear.
                if(IsLoaded)
                    SelectedYear = (int)cbxYear.SelectedItem;
                YearSelectionChanged?.Invoke(this, e);
            }
        }
    }
}
