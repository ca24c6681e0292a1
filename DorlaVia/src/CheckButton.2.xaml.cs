/*
 * Toggle tile that mirrors a CheckButtonItem. Assigning Item copies the item's icon, caption,
 * checked state and enabled state onto the control. A left click on the background flips the check
 * box, writes the new state back to the item and then raises Click. Hovering swaps the background
 * between dark orange and orange.
 */
namespace DorlaVia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Controls.Primitives;
    using DorlaVia.Source;

    /// <summary>
    /// CheckButton.xaml 的交互逻辑
    /// </summary>
    public partial class CheckButton : UserControl
    {
        /// <summary>
        /// Optional backing model; clicks update it only when one has been assigned.
        /// </summary>
        CheckButtonItem item;
        public CheckButtonItem Item
        {
            get { return item; }
            set
            {
                item = value;
                Icon = item.Icon;
                Text = item.Caption;
                IsSelected = item.IsChecked;
                // A disabled item is dimmed to half opacity as well as disabled, so the look
                // matches the state.
                if (item.IsEnabled)
                {
                    this.Opacity = 1.0;
                    this.IsEnabled = true;
                }
                else
                {
                    this.Opacity = 0.5;
                    this.IsEnabled=false;
                }

            }
        }

        /// <summary>
        /// Raised after every background click, once the checked state has changed, with null event
        /// args.
        /// </summary>
        public event RoutedEventHandler Click;

        public String Text
        {
            get { return tbkCaption.Text; }
            set { tbkCaption.Text = value; }
        }

        public Brush Background
        {
            get { return borBack.Background; }
            set { borBack.Background = value; }
        }
        public static readonly DependencyProperty IconProperty =
         DependencyProperty.Register("Icon", typeof(String), typeof(GridButton));
        public String Icon
        {
            get { return (String)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Boolean IsSelected
        {
            // An indeterminate (null) check state reads as false.
            get { return chxSelect.IsChecked == true; }
            set { chxSelect.IsChecked = value; }
        }

        public CheckButton()
        {
            InitializeComponent();
        }

        private void borBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The toggled state treats null as unchecked, so the first click on an indeterminate
            // box checks it.
            Boolean ischecked = !(chxSelect.IsChecked == true);
            chxSelect.IsChecked = ischecked;
            if (item != null)
                item.IsChecked = ischecked;
            if(Click!=null)
                Click(this, null);
        }
        private void borBack_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering overrides whatever Background was set to, and leaving restores orange
            // rather than the earlier brush.
            borBack.Background = Brushes.DarkOrange;
        }

        private void borBack_MouseLeave(object sender, MouseEventArgs e)
        {
            borBack.Background = Brushes.Orange;
        }
    }
}
