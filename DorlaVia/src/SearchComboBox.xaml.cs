/*
 * A text box paired with a popup list that filters items as the user types and commits a choice on
 * Enter or a click. Typing drives TbxTexbox_TextChanged, which filters the list by display text
 * and opens the popup. A list selection drives SelectionChange, which copies the chosen item's
 * display text back into the box and raises this control's events. Private flags share state
 * between these paths: settext marks text written by the code, select holds off committing during
 * keyboard navigation, and changing blocks re-entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
        public event TextChangedEventHandler TextChanged;
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Selecting by index also refreshes the stored value and the shown text. The list's own
        /// SelectionChanged fires too, so a real change raises this control's SelectionChanged.
        /// Passing -1 clears the text unless the user is in the middle of typing.
        /// </summary>
        public int SelectedIndex
        {
            get { return lbxItems.SelectedIndex; }
            set
            {
                try
                {
                    lbxItems.SelectedIndex = value;
                    SetSelectedValue(lbxItems.SelectedItem);
                    settext = true;
                    SetText();
                    settext = false;
                    if (value == -1 & textchange == false)
                    {
                        tbxTexbox.Text = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public object SelectedItem
        {
            get
            {
                // Falls back to the last item passed to the setter for when the list holds no
                // selection, such as before ItemsSource is set or when the item is not in it.
                if (lbxItems.SelectedItem != null)
                    return lbxItems.SelectedItem;
                else
                    return selecteditem;
            }
            set
            {
                try
                {
                    selecteditem = value;
                    lbxItems.SelectedItem = value;
                    SetSelectedValue(value);
                    settext = true;
                    SetText(value);
                    settext = false;
                    if (value == null & textchange == false)
                    {
                        tbxTexbox.Text = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public object SelectedValue
        {
            get { return selectedvalue; }
            // Finds the first item whose SelectedValuePath property equals the value when both are
            // compared as strings, so an int 5 matches a property holding 5 or "5". With no match,
            // the selection is left as it was while the stored value still changes. A null value
            // or a missing ItemsSource clears the text and the selection, and with no
            // SelectedValuePath the value is only stored.
            set
            {
                try
                {
                    selectedvalue = value;
                    if (!string.IsNullOrEmpty(SelectedValuePath))
                    {
                        if (value != null && lbxItems.ItemsSource != null)
                        {
                            string val = value.ToString();
                            foreach (var item in lbxItems.ItemsSource)
                            {
                                PropertyInfo prop = item.GetType().GetProperty(SelectedValuePath);
                                if (prop != null)
                                {
                                    object v = prop.GetValue(item);
                                    if (v != null && v.ToString() == val)
                                    {
                                        lbxItems.SelectedItem = item;
                                        settext = true;
                                        SetText(item);
                                        settext = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            selectedvalue = null;
                            tbxTexbox.Text = null;
                            lbxItems.SelectedIndex = -1;
                            lbxItems.SelectedItem = null;
                            lbxItems.SelectedValue = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Expects every item to expose a public property named by SelectedValuePath.
        /// </summary>
        private void SetSelectedValue(object item)
        {
            try
            {
                if (!string.IsNullOrEmpty(SelectedValuePath) && item != null)
                {
                    selectedvalue = item.GetType().GetProperty(SelectedValuePath).GetValue(item);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public IEnumerable ItemsSource { get { return lbxItems.ItemsSource; } set { lbxItems.ItemsSource = value; } }
        public string DisplayMemberPath { get { return lbxItems.DisplayMemberPath; } set { lbxItems.DisplayMemberPath = value; } }
        public string SelectedValuePath { get { return lbxItems.SelectedValuePath; } set { lbxItems.SelectedValuePath = value; } }
        public string Text { get { return tbxTexbox.Text; } set { tbxTexbox.Text = value; } }
        public SolidColorBrush ButtonBackground { set { btnDropDown.Background = value; } }
        public SolidColorBrush Foreground { set { tbxTexbox.Foreground = value; } }

        /// <summary>
        /// Guards SelectionChange against re-entry from the selection and text changes it makes.
        /// </summary>
        private bool changing = false;
        /// <summary>
        /// True while code writes the text box, so TbxTexbox_TextChanged skips filtering and
        /// events.
        /// </summary>
        private bool settext = false;
        private int preselectedindex = -1;
        /// <summary>
        /// True while the list is navigated after pressing Down, so each highlighted item is not
        /// yet copied into the text box.
        /// </summary>
        private bool select = false;
        /// <summary>
        /// True while typed text is being handled. The SelectedIndex and SelectedItem setters then
        /// keep the typed text when given -1 or null.
        /// </summary>
        private bool textchange = false;
        private object selectedvalue = null;
        private object selecteditem = null;

        public SearchComboBox()
        {
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
            // Runs the setters once with the list's defaults, so the text box starts empty and no
            // value is stored.
            SelectedIndex = lbxItems.SelectedIndex;
            SelectedItem = lbxItems.SelectedItem;
            SelectedValue = lbxItems.SelectedValue;
        }

        private void BtnDropDown_Click(object sender, RoutedEventArgs e)
        {
            popDropDown.IsOpen = true;
            // The button always shows the full list and drops any filter left by earlier typing.
            lbxItems.Items.Filter = null;
        }
        private void SelectionChange()
        {
            try
            {
                // During keyboard navigation (select is true) only SelectionChanged is raised.
                // Otherwise the display text and stored value are updated first and TextChanged is
                // raised as well, both with null event args.
                if (changing == false)
                {
                    changing = true;
                    if (select == false)
                    {
                        preselectedindex = lbxItems.SelectedIndex;
                        if (lbxItems.SelectedItem != null)
                        {
                            settext = true;
                            tbxTexbox.Text = lbxItems.SelectedItem?.GetType().GetProperty(DisplayMemberPath)?.GetValue(lbxItems.SelectedItem)?.ToString();
                            SetSelectedValue(lbxItems.SelectedItem);
                            settext = false;
                        }
                        TextChanged?.Invoke(this, null);
                    }
                    SelectionChanged?.Invoke(this, null);
                    changing = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void LbxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChange();
        }

        private void TbxTexbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down moves focus into the open list so the arrow keys change the highlight without
            // committing, and Enter commits from the text box.
            if (e.Key == Key.Down)
            {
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
        public void FocusTextBox()
        {
            tbxTexbox.Focus();
        }
        /// <summary>
        /// Commits the highlighted item: clearing select lets SelectionChange write its text and
        /// raise both events, then focus returns to the box and the popup closes.
        /// </summary>
        private void CloseList()
        {
            select = false;
            SelectionChange();
            SetText();
            tbxTexbox.Focus();
            popDropDown.IsOpen = false;
        }

        private void Filter(string text)
        {
            // Keeps items whose display text contains the typed text using an ordinal,
            // case-sensitive match, so typing "an" keeps "Canada" but not "ANNA".
            if (!string.IsNullOrEmpty(text))
                lbxItems.Items.Filter += r => r?.GetType().GetProperty(DisplayMemberPath)?.GetValue(r)?.ToString().Contains(text) == true;
            else
                lbxItems.Items.Filter = null;
        }
        private void TbxTexbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only user edits reach this point. Non-empty text filters the list and opens the
                // popup with the caret kept at the end, while empty text drops the filter and
                // clears the selection and the stored value.
                if (settext == false)
                {
                    if (!String.IsNullOrEmpty(tbxTexbox.Text))
                    {
                        textchange = true;
                        tbxTexbox.Select(tbxTexbox.Text.Length, 0);
                        Filter(tbxTexbox.Text);
                        popDropDown.IsOpen = true;
                        textchange = false;
                    }
                    else
                    {
                        lbxItems.Items.Filter = null;
                        lbxItems.SelectedIndex = -1;
                        selectedvalue = null;
                    }
                    TextChanged?.Invoke(this, null);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// With an item, shows that item's display text; without one, shows the list's current
        /// selection. A null display value leaves the box unchanged.
        /// </summary>
        private void SetText(object value = null)
        {
            try
            {
                if (value != null)
                {
                    object obj = value.GetType().GetProperty(DisplayMemberPath).GetValue(value);
                    if (obj != null)
                        tbxTexbox.Text = obj.ToString();
                }
                else
                {
                    if (lbxItems.SelectedItem != null)
                    {
                        object obj = lbxItems.SelectedItem?.GetType().GetProperty(DisplayMemberPath)?.GetValue(lbxItems.SelectedItem);
                        if (obj != null)
                            tbxTexbox.Text = obj.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void LbxItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CloseList();
            }
            else if (e.Key == Key.Back)
            {
                // Backspace in the list sends focus back to the text box with the caret at the end
                // so editing continues.
                tbxTexbox.Focus();
                tbxTexbox.Select(tbxTexbox.Text.Length, 0);
            }
        }

        private void TbxTexbox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking into an empty box opens the unfiltered list.
            if (string.IsNullOrEmpty(tbxTexbox.Text))
            {
                popDropDown.IsOpen = true;
                lbxItems.Items.Filter = null;
            }
        }
    }
}
