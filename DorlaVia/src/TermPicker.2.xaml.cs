/*
 * Combines a year combo box, filled from the shared static YearList, with a term combo box whose
 * items, paths and selection are passed straight through. SelectedYear keeps its own field and
 * sets Changing while it updates the year box, so the year box's handler ignores that echo. The
 * constructor starts the year at the Persian year of the current date.
 */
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
        public TermPicker()
        {
            InitializeComponent();

            // Reads YearList at construction; if it is null then, the year box has no item source.
            cbxYear.ItemsSource = YearList;
            SelectedYear = BelroroUtils.PersianDate.GetPersianYear(System.DateTime.Now);
        }

        public static List<int> YearList;

        #region Events

        public event SelectionChangedEventHandler SelectionChanged;

        public event SelectionChangedEventHandler YearSelectionChanged;

        #endregion Events

        #region Properties

        private int year = 0;
        private bool Changing = false;

        public int SelectedYear
        {
            get
            {
                return year;
            }
            set
            {
                // Setting the current year again does nothing; a new year raises
                // YearSelectionChanged with null arguments.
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

        public System.Collections.IEnumerable ItemsSource
        {
            get => cbxTermName.ItemsSource;
            set => cbxTermName.ItemsSource = value;
        }

        public string SelectedValuePath
        {
            get => cbxTermName.SelectedValuePath;
            set => cbxTermName.SelectedValuePath = value;
        }

        public string DisplayMemberPath
        {
            get => cbxTermName.DisplayMemberPath;
            set => cbxTermName.DisplayMemberPath = value;
        }

        public object SelectedValue
        {
            get => cbxTermName.SelectedValue;
            set => cbxTermName.SelectedValue = value;
        }

        public object SelectedItem
        {
            get => cbxTermName.SelectedItem;
            set => cbxTermName.SelectedItem = value;
        }

        public string Text
        {
            // Reads a property named Name by reflection, not DisplayMemberPath, and returns null
            // when no term is selected.
            get => cbxTermName.SelectedItem?.GetType().GetProperty("Name").GetValue(cbxTermName.SelectedItem).ToString();
        }

        public string BeginDatePath { get; set; } = "BeginDateStr";
        public string EndDatePath { get; set; } = "EndDateStr";

        public bool DisplayTerm
        {
            get => cbxTermName.Visibility == Visibility.Visible;
            // Collapsed, so a hidden combo box takes no layout space.
            set => cbxTermName.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool DisplayYear
        {
            get => cbxYear.Visibility == Visibility.Visible;
            set => cbxYear.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion Properties

        #region Events Hendler

        private void cbxTermName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        private void cbxYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Changing)
            {
                // Before the control is loaded, the year field is not updated and only the event
                // is raised. After loading, a new year makes the setter raise YearSelectionChanged
                // with null arguments, and the line below then raises it again with these
                // arguments.
                if (IsLoaded)
                {
                    SelectedYear = (int)cbxYear.SelectedItem;
                }
                YearSelectionChanged?.Invoke(this, e);
            }
        }

        #endregion Events Hendler
    }
}
