/*
 * Presents a button as a user control with a caption, an icon string, background and foreground
 * brushes, and a click event of its own. A Horizontal dependency property picks the visible
 * layout: its change callback shows griHor and hides griVer, or the reverse, and flags IsSet. The
 * Loaded handler uses that flag to assign a current value of false when nothing was set. It then
 * recentres the horizontal caption when no image fills its place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>Interaction logic for GridButtonSecBase.xaml</summary>
    public partial class GridButtonSecBase : UserControl
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(GridButtonSecBase));
        public string Icon { get { return (string)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(GridButtonSecBase));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public new event RoutedEventHandler Click;

        /// <summary>
        /// Reads and writes the inner button's background, not the background of this user control.
        /// </summary>
        public Brush BackColor { get { return btnButton.Background; } set { btnButton.Background = value; } }
        /// <summary>
        /// Reads and writes the foreground of tbkText alone, so only that text block takes the
        /// colour.
        /// </summary>
        public Brush ForeColor { get { return tbkText.Foreground; } set { tbkText.Foreground = value; } }

        public static readonly DependencyProperty HorizontalProperty = DependencyProperty.Register("Horizontal", typeof(bool), typeof(GridButtonSecBase), new PropertyMetadata(false, OnHorizontalPropertyChanged));
        public bool Horizontal
        {
            get { return (bool)GetValue(HorizontalProperty); }
            set { SetValue(HorizontalProperty, value); }
        }
        private bool IsSet = false;
        private static void OnHorizontalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridButtonSecBase v = d as GridButtonSecBase;
            // Hidden is used rather than Collapsed, so the inactive grid still reserves its layout
            // space.
            if (e.NewValue != null)
            {
                if ((bool)e.NewValue)
                {
                    v.griVer.Visibility = Visibility.Hidden;
                    v.griHor.Visibility = Visibility.Visible;
                }
                else
                {
                    v.griVer.Visibility = Visibility.Visible;
                    v.griHor.Visibility = Visibility.Hidden;
                }

                v.IsSet = true;
                // Because the value matches the one just applied, this write triggers no new
                // change and no recursion.
                v.SetCurrentValue(HorizontalProperty, e.NewValue);
            }
        }

        public GridButtonSecBase()
        {
            // Given before InitializeComponent so that XAML bindings see this source when they are
            // first created.
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void BtnButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-raises the inner button's click with this control as sender; when no handler is
            // attached, nothing happens.
            if (Click != null) Click(this, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsSet) SetCurrentValue(HorizontalProperty, false);

            // A horizontal layout with no image source centres the caption and spans it over 3
            // columns to use the empty image space.
            if (Horizontal && imgHor.Source == null)
            {
                tbkHorCaption.HorizontalAlignment = HorizontalAlignment.Center;
                Grid.SetColumnSpan(tbkHorCaption, 3);
            }
        }
    }
}
