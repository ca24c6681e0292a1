/*
 * Header for a group of days that shows a title and a day count, forwards repeat and delete clicks
 * as events, and has a toggle that shows or collapses the stpDays panel. IsExpanded holds the
 * toggle state and keeps the button text and panel visibility in step, while SetDisplayButton
 * shows or hides the whole header at once.
 */
#pragma warning disable CS1591

namespace DorlaVia
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TimePacket.xaml
    /// </summary>
    public partial class TimePacket : UserControl
    {
        /// <summary>
        /// Starts true; the initial button text and panel visibility come from XAML until
        /// IsExpanded is first set.
        /// </summary>
        private bool expanded = true;

        public TimePacket()
        {
            this.InitializeComponent();
        }

        public event RoutedEventHandler RepeatPattern;
        public event RoutedEventHandler DeletePattern;

        public string Title
        {
            get
            {
                return this.tbkTitle.Text;
            }

            set
            {
                this.tbkTitle.Text = value;
            }
        }

        public string DayCount
        {
            get
            {
                return this.tbkDayCount.Text;
            }

            set
            {
                this.tbkDayCount.Text = value;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.expanded;
            }

            // Each set rewrites the button text, "-" when expanded and "+" when collapsed, even
            // when the value is unchanged.
            set
            {
                this.expanded = value;
                if (this.expanded)
                {
                    this.btnExpand.Content = "-";
                    this.stpDays.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnExpand.Content = "+";
                    this.stpDays.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool CanDelete { get; set; } = true;

        /// <summary>
        /// True shows and false collapses the title, day count, header border and all three buttons
        /// together.
        /// </summary>
        public void SetDisplayButton(bool value)
        {
            if (value)
            {
                this.btnDelete.Visibility = Visibility.Visible;
                this.btnExpand.Visibility = Visibility.Visible;
                this.btnRepeat.Visibility = Visibility.Visible;
                this.tbkTitle.Visibility = Visibility.Visible;
                this.borHeader.Visibility = Visibility.Visible;
                this.tbkDayCount.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnDelete.Visibility = Visibility.Collapsed;
                this.btnExpand.Visibility = Visibility.Collapsed;
                this.btnRepeat.Visibility = Visibility.Collapsed;
                this.tbkTitle.Visibility = Visibility.Collapsed;
                this.borHeader.Visibility = Visibility.Collapsed;
                this.tbkDayCount.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both click handlers forward the button's own sender and arguments, not this control.
        /// </summary>
        private void btnRepeat_Click(object sender, RoutedEventArgs e)
        {
            this.RepeatPattern?.Invoke(sender, e);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.DeletePattern?.Invoke(sender, e);
        }

        /// <summary>
        /// Flips the state through IsExpanded so the button text and the panel follow.
        /// </summary>
        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            this.IsExpanded = !this.expanded;
        }
    }
}
