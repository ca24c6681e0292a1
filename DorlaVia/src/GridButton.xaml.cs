/*
 * Wraps an inner button in a user control that shows a caption and an icon string and raises its
 * own click event. The Horizontal dependency property switches between two layout grids through
 * its change callback, which also records in IsSet that a change has happened. The Loaded handler
 * reads that flag, then widens the horizontal caption when no horizontal image is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>Interaction logic for GridButton.xaml</summary>
    public partial class GridButton : UserControl
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(GridButton));
        public string Icon { get { return (string)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(GridButton));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public new event RoutedEventHandler Click;

        /// <summary>
        /// Passes straight through to the inner button, so the brush goes on btnButton and not on
        /// this control.
        /// </summary>
        public Brush Background { get { return btnButton.Background; } set { btnButton.Background = value; } }

        public static readonly DependencyProperty HorizontalProperty = DependencyProperty.Register("Horizontal", typeof(bool), typeof(GridButton), new PropertyMetadata(false, OnHorizontalPropertyChanged));
        public bool Horizontal
        {
            get { return (bool)GetValue(HorizontalProperty); }
            set { SetValue(HorizontalProperty, value); }
        }
        private bool IsSet = false;
        private static void OnHorizontalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridButton v = d as GridButton;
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
                // Writing back the value just received raises no second change notification, so
                // the callback does not recurse.
                v.SetCurrentValue(HorizontalProperty, e.NewValue);
            }
        }
        public GridButton()
        {
            // Assigned before InitializeComponent so that XAML bindings find their source as soon
            // as they are built.
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void BtnButton_Click(object sender, RoutedEventArgs e)
        {
            // Relays the inner button's click with this control as the sender; with no subscribers
            // nothing is raised.
            if (Click != null) Click(this, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsSet) SetCurrentValue(HorizontalProperty, false);

            // With no horizontal image the caption is centred and spans three columns, taking over
            // the image's space.
            if (Horizontal && imgHor.Source == null)
            {
                tbkHorCaption.HorizontalAlignment = HorizontalAlignment.Center;
                Grid.SetColumnSpan(tbkHorCaption, 3);
            }
        }
    }
}
