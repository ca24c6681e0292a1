/*
 * A combo-like box made of a text box, a drop-down button and a popup list whose checkbox items
 * raise Checked and Unchecked. Selection can be driven by index, item or value. Each setter
 * updates the list, recomputes selectedvalue through the SelectedValuePath property by reflection,
 * and refreshes the text with the settext flag raised around the refresh. In the keyboard flow,
 * Down opens the list and focuses it, Return closes it from either box, and Back returns to the
 * text box.
 */
using DorlaVia.Source;
using BelroroUtils;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for CheckComboBox.xaml
    /// </summary>
    public partial class CheckComboBox : UserControl
    {
        public event TextChangedEventHandler TextChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        bool changing;
        bool settext;
        bool select;
        bool textchange;

        /// <summary>
        /// Held apart from the list's own SelectedValue. It is read by reflection from the selected
        /// item through SelectedValuePath, or stored as given by the SelectedValue setter.
        /// </summary>
        object selectedvalue;

        public int SelectedIndex
        {
            get { return lbxItems.SelectedIndex; }
            set
            {
                lbxItems.SelectedIndex = value;
                SetSelectedValue(lbxItems.SelectedItem);
                settext = true;
                SetText();
                settext = false;
                if (value == -1 && !textchange)
                    tbxTexbox.Text = "";
            }
        }
        public object SelectedItem
        {
            get { return lbxItems.SelectedItem; }
            set
            {
                lbxItems.SelectedItem = value;
                SetSelectedValue(value);
                settext = true;
                SetText(value);
                settext = false;
                if (value == null && !textchange)
                    tbxTexbox.Text = "";
            }
        }
        public object SelectedValue
        {
            get { return selectedvalue; }
            set
            {
                selectedvalue = value;
                // Matching compares strings, so value 5 selects the first item whose
                // SelectedValuePath property gives "5". With no match the value is kept and the
                // list selection is left as it was; with no path only the field is stored.
                if (!string.IsNullOrEmpty(SelectedValuePath))
                    if (value != null && lbxItems.ItemsSource != null)
                    {
                        var s = value.ToString();
                        foreach (var l in lbxItems.ItemsSource)
                        {
                            var prop = l.GetType().GetProperty(SelectedValuePath);
                            if (prop != null)
                            {
                                var pval = prop.GetValue(l);
                                if (pval != null && pval.ToString() == s)
                                {
                                    lbxItems.SelectedItem = l;
                                    settext = true;
                                    SetText(l);
                                    settext = false;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // This else pairs with the inner if, so it runs when a path is set but the
                        // value or ItemsSource is null, clearing the text and every form of
                        // selection.
                        selectedvalue = null;
                        tbxTexbox.Text = null;
                        lbxItems.SelectedIndex = -1;
                        lbxItems.SelectedItem = null;
                        lbxItems.SelectedValue = null;
                    }
            }
        }
        void SetSelectedValue(object item)
        {
            // Works only with a path; a null item clears the value, and any other item's type must
            // have a public property of exactly that name.
            if (!string.IsNullOrEmpty(SelectedValuePath))
                if (item != null)
                    selectedvalue = item.GetType().GetProperty(SelectedValuePath).GetValue(item);
                else
                    selectedvalue = null;
        }

        public IEnumerable ItemsSource
        {
            get { return lbxItems.ItemsSource; }
            set { lbxItems.ItemsSource = value; }
        }
        public string SelectedValuePath
        {
            get { return lbxItems.SelectedValuePath; }
            set { lbxItems.SelectedValuePath = value; }
        }
        public string Text
        {
            get { return tbxTexbox.Text; }
            set { tbxTexbox.Text = value; }
        }

        public SolidColorBrush ButtonBackground
        {
            set { btnDropDown.Background = value; }
        }
        public SolidColorBrush Foreground
        {
            set { tbxTexbox.Foreground = value; }
        }

        public CheckComboBox()
        {
            // Assigned before InitializeComponent so elements created from the markup inherit this
            // DataContext.
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
            // Runs the list's initial state through the setters so selectedvalue and the text
            // match it; with nothing selected, the text box ends empty.
            SelectedIndex = lbxItems.SelectedIndex;
            SelectedItem = lbxItems.SelectedItem;
            SelectedValue = lbxItems.SelectedValue;
        }

        private void BtnDropDown_Click(object sender, RoutedEventArgs e)
        {
            popDropDown.IsOpen = true;
            // Clearing the filter shows every item when the list is opened from the button.
            lbxItems.Items.Filter = null;
        }

        private void SelectionChange()
        {
        }

        int preselectedindex = -1;

        private void LbxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChange();
        }

        private void TbxTexbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                // select marks that the list was opened from the keyboard; CloseList resets it.
                select = true;
                popDropDown.IsOpen = true;
                lbxItems.Focus();
            }
            else
                if (e.Key == Key.Return)
                CloseList();
        }

        private void LbxItems_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseList();
        }
        public void FocusTextBox()
        {
            tbxTexbox.Focus();
        }
        /// <summary>
        /// Shared close path for Return in either box and mouse-up in the list. It clears select,
        /// refreshes the text from the selection, focuses the text box, then closes the popup.
        /// </summary>
        void CloseList()
        {
            select = false;
            SelectionChange();
            SetText();
            tbxTexbox.Focus();
            popDropDown.IsOpen = false;
        }
        private void TbxTexbox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void SetText(object value = null)
        {
        }

        private void LbxItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                CloseList();
            else
                if (e.Key == Key.Back)
            {
                tbxTexbox.Focus();
                // Puts the caret after the last character so editing resumes at the end of the
                // text.
                tbxTexbox.Select(tbxTexbox.Text.Length, 0);
            }
        }

        private void TbxTexbox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking into an empty text box opens the full, unfiltered list.
            if (string.IsNullOrEmpty(tbxTexbox.Text))
            {
                popDropDown.IsOpen = true;
                lbxItems.Items.Filter = null;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Relays the item checkbox events; sender is the checkbox that raised the event, not
            // this control.
            Checked?.Invoke(sender, e);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Unchecked?.Invoke(sender, e);
        }
    }
}
