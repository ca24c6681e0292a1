/*
 * A clickable tile that shows an icon, a caption and a checkbox, either set directly or copied
 * from a CheckButtonItem. A left click anywhere on the back border flips the checkbox, writes the
 * new state back to the attached item and raises Click. Hovering switches the border between dark
 * orange and orange.
 */
using DorlaVia.Source;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for CheckButton.xaml
    /// </summary>
    public partial class CheckButton : UserControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string),
                                        typeof(CheckButton));

        private CheckButtonItem item;

        public CheckButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the icon, caption and checked state from the item once, and later changes to the
        /// item are not pulled in, but clicks push IsChecked back to it. A disabled item is shown
        /// at half opacity and ignores input.
        /// </summary>
        public CheckButtonItem Item
        {
            get { return item; }
            set
            {
                item = value;
                Icon = item.Icon;
                Text = item.Caption;
                IsSelected = item.IsChecked;
                if (item.IsEnabled)
                {
                    Opacity = 1;
                    IsEnabled = true;
                }
                else
                {
                    Opacity = .5;
                    IsEnabled = false;
                }
            }
        }
        public string Text
        {
            get { return tbkCaption.Text; }
            set { tbkCaption.Text = value; }
        }
        /// <summary>
        /// Hover handlers overwrite this brush with DarkOrange, then with Orange on leave.
        /// </summary>
        public new Brush Background
        {
            get { return borBack.Background; }
            set { borBack.Background = value; }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public bool IsSelected
        {
            // An indeterminate (null) checkbox reads as not selected.
            get { return chxSelect.IsChecked == true; }
            set { chxSelect.IsChecked = value; }
        }

        public event RoutedEventHandler Click;

        private void borBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The check box ignores hits, so the toggle happens here and is copied to the item.
            var newIsSelectedValue = !(chxSelect.IsChecked == true);
            chxSelect.IsChecked = newIsSelectedValue;
            if (item != null)
                item.IsChecked = newIsSelectedValue;
            // Click carries null event args, so handlers should read IsSelected or Item instead.
            Click?.Invoke(this, null);
        }

        private void borBack_MouseEnter(object sender, MouseEventArgs e)
        {
            borBack.Background = Brushes.DarkOrange;
        }

        private void borBack_MouseLeave(object sender, MouseEventArgs e)
        {
            borBack.Background = Brushes.Orange;
        }
    }
}
