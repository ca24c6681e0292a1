/*
 * Implements a searchable drop-down: a text box filters a list box in a popup, and choosing a list
 * item writes its display text back into the box. Items are read by reflection, with
 * DisplayMemberPath naming the shown property and SelectedValuePath the value property. Typing
 * filters the list and opens the popup; Down moves focus into the list, and Return or a mouse
 * click closes it through CloseList, which commits the selection. Private flags break the loops
 * between writing the text box and reacting to it: settext marks programmatic text writes, select
 * defers selection handling while the list is browsed, and changing blocks re-entry into
 * SelectionChange.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for SearchComboBox.xaml
    /// </summary>
    public partial class SearchComboBox : UserControl
    {
        public SearchComboBox()
        {
            this.DataContext = DorlaVia.Source.ControlBrush.AppBrush;
            InitializeComponent();

            // Copies the list box's initial selection through the setters, which also fills the
            // text box when an item is already selected.
            SelectedIndex = lbxItems.SelectedIndex;
            SelectedItem = lbxItems.SelectedItem;
            SelectedValue = lbxItems.SelectedValue;
        }

        #region Events

        public event TextChangedEventHandler TextChanged;

        public event SelectionChangedEventHandler SelectionChanged;

        #endregion Events

        #region Properties

        private bool changing = false;
        private bool settext = false;
        private bool select = false;
        /// <summary>
        /// While true, the SelectedIndex and SelectedItem setters do not clear the text box when
        /// given an empty selection.
        /// </summary>
        private bool textchange = false;
        private object selectedvalue;
        /// <summary>
        /// Last index handled by SelectionChange; a selection event reporting the same index is
        /// ignored, so the events are not raised again.
        /// </summary>
        private int preselectedindex = -1;

        public int SelectedIndex
        {
            get
            {
                return lbxItems.SelectedIndex;
            }
            set
            {
                lbxItems.SelectedIndex = value;
                SetSelectedValue(lbxItems.SelectedItem);

                settext = true;
                SetText(null);
                settext = false;

                // With no selection SetText writes nothing, so the text box is cleared here
                // explicitly.
                if (value == -1 && !textchange)
                {
                    tbxTexbox.Text = "";
                }
            }
        }

        public object SelectedItem
        {
            get
            {
                return lbxItems.SelectedItem;
            }
            set
            {
                lbxItems.SelectedItem = value;
                SetSelectedValue(value);

                settext = true;
                SetText(value);
                settext = false;

                if (value == null && !textchange)
                {
                    tbxTexbox.Text = "";
                }
            }
        }

        public object SelectedValue
        {
            get
            {
                return selectedvalue;
            }
            set
            {
                selectedvalue = value;

                // Without SelectedValuePath the value is only stored; the list selection and text
                // stay as they are.
                if (string.IsNullOrEmpty(SelectedValuePath))
                {
                    return;
                }

                if (value == null || lbxItems.ItemsSource == null)
                {
                    selectedvalue = null;
                    tbxTexbox.Text = null;
                    lbxItems.SelectedIndex = -1;
                    lbxItems.SelectedItem = null;
                    lbxItems.SelectedValue = null;
                    return;
                }

                // Matching compares strings, so an int 5 matches an item whose value property is 5
                // or "5". Items without that property are skipped, and the first match wins. If
                // none matches, the stored value changes but the selection does not.
                string wanted = value.ToString();
                foreach (object item in lbxItems.ItemsSource)
                {
                    PropertyInfo property = item.GetType().GetProperty(SelectedValuePath);
                    if (property == null)
                    {
                        continue;
                    }

                    object itemValue = property.GetValue(item);
                    if (itemValue != null && itemValue.ToString() == wanted)
                    {
                        lbxItems.SelectedItem = item;

                        settext = true;
                        SetText(item);
                        settext = false;
                        return;
                    }
                }
            }
        }

        public IEnumerable ItemsSource
        {
            get => lbxItems.ItemsSource;
            set => lbxItems.ItemsSource = value;
        }

        public string DisplayMemberPath
        {
            get => lbxItems.DisplayMemberPath;
            set => lbxItems.DisplayMemberPath = value;
        }

        public string SelectedValuePath
        {
            get => lbxItems.SelectedValuePath;
            set => lbxItems.SelectedValuePath = value;
        }

        public string Text
        {
            get => tbxTexbox.Text;
            set => tbxTexbox.Text = value;
        }

        public SolidColorBrush ButtonBackground
        {
            set => btnDropDown.Background = value;
        }

        public new SolidColorBrush Foreground
        {
            set => tbxTexbox.Foreground = value;
        }

        #endregion Properties

        #region Methods

        public void FocusTextBox()
        {
            tbxTexbox.Focus();
        }

        /// <summary>
        /// Leaves the stored value unchanged when the path is empty or the item is null.
        /// </summary>
        private void SetSelectedValue(object item)
        {
            if (!string.IsNullOrEmpty(SelectedValuePath) && item != null)
            {
                selectedvalue = item.GetType().GetProperty(SelectedValuePath).GetValue(item);
            }
        }

        private string GetDisplayText(object item)
        {
            return item.GetType().GetProperty(DisplayMemberPath).GetValue(item)?.ToString();
        }

        /// <summary>
        /// A null argument falls back to the current list selection; when nothing is selected the
        /// text box is left untouched.
        /// </summary>
        private void SetText(object value = null)
        {
            if (value != null)
            {
                tbxTexbox.Text = GetDisplayText(value);
            }
            else if (lbxItems.SelectedItem != null)
            {
                tbxTexbox.Text = GetDisplayText(lbxItems.SelectedItem);
            }
        }

        private void SelectionChange()
        {
            // Skips while the list is browsed with the keyboard, during its own run, and when the
            // index has not changed since the last handled selection.
            if (changing || select || preselectedindex == lbxItems.SelectedIndex)
            {
                return;
            }

            changing = true;
            preselectedindex = lbxItems.SelectedIndex;

            if (lbxItems.SelectedItem != null)
            {
                settext = true;
                tbxTexbox.Text = GetDisplayText(lbxItems.SelectedItem);
                SetSelectedValue(lbxItems.SelectedItem);
                settext = false;
            }

            // Both events carry null arguments; listeners read SelectedItem, SelectedValue or Text
            // instead.
            SelectionChanged?.Invoke(this, null);
            TextChanged?.Invoke(this, null);

            changing = false;
        }

        private void CloseList()
        {
            // Clearing select first lets SelectionChange act on the item that was navigated to
            // before the popup closes.
            select = false;
            SelectionChange();
            SetText(null);
            tbxTexbox.Focus();
            popDropDown.IsOpen = false;
        }

        #endregion Methods

        #region Events Hendler

        private void BtnDropDown_Click(object sender, RoutedEventArgs e)
        {
            popDropDown.IsOpen = true;
            // Clearing the filter shows every item, not only those matching the current text.
            lbxItems.Items.Filter = null;
        }

        private void LbxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChange();
        }

        private void TbxTexbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                // Set before focusing the list, so moving through items with the arrow keys does
                // not commit each one.
                select = true;
                popDropDown.IsOpen = true;
                lbxItems.Focus();
            }
            else if (e.Key == Key.Return)
            {
                CloseList();
            }
        }

        private void LbxItems_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseList();
        }

        private void TbxTexbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Programmatic writes return here, so selecting an item does not refilter the list or
            // raise TextChanged a second time.
            if (settext)
            {
                return;
            }

            if (!string.IsNullOrEmpty(tbxTexbox.Text))
            {
                textchange = true;
                tbxTexbox.Select(tbxTexbox.Text.Length, 0);

                // Keeps items whose display text contains the typed text, using ordinal,
                // case-sensitive string.Contains; items with null display text are hidden.
                lbxItems.Items.Filter += new Predicate<object>(r => (GetDisplayText(r) ?? "").Contains(tbxTexbox.Text));

                popDropDown.IsOpen = true;
                textchange = false;
            }
            else
            {
                lbxItems.Items.Filter = null;
                // Emptying the text also removes the filter and the selection.
                lbxItems.SelectedIndex = -1;
            }

            TextChanged?.Invoke(this, null);
        }

        private void LbxItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CloseList();
            }
            else if (e.Key == Key.Back)
            {
                // Backspace in the list returns focus to the text box with the caret at the end,
                // so editing continues.
                tbxTexbox.Focus();
                tbxTexbox.Select(tbxTexbox.Text.Length, 0);
            }
        }

        private void TbxTexbox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking into an empty box opens the full, unfiltered list.
            if (string.IsNullOrEmpty(tbxTexbox.Text))
            {
                popDropDown.IsOpen = true;
                lbxItems.Items.Filter = null;
            }
        }

        #endregion Events Hendler
    }
}
