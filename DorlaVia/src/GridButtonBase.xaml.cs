/*
 * Hosts a button inside a user control that carries a caption, an icon string and separate
 * background and text brushes. Setting Horizontal runs a change callback that makes either the
 * vertical grid or the horizontal grid visible, and that callback notes in IsSet that it ran. On
 * Loaded, that note decides whether a default of false is assigned. Then, in horizontal mode
 * without an image, the caption is stretched across the row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>Interaction logic for GridButtonBase.xaml</summary>
    public partial class GridButtonBase : UserControl
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(GridButtonBase));
        public string Icon { get { return (string)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(GridButtonBase));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public new event RoutedEventHandler Click;

        /// <summary>
        /// Forwards to the inner button's background rather than to the user control's own.
        /// </summary>
        public Brush BackColor { get { return btnButton.Background; } set { btnButton.Background = value; } }
        /// <summary>
        /// Forwards to the text block tbkText, so it only colours the caption shown there.
        /// </summary>
        public Brush ForeColor { get { return tbkText.Foreground; } set { tbkText.Foreground = value; } }

        public static readonly DependencyProperty HorizontalProperty = DependencyProperty.Register("Horizontal", typeof(bool), typeof(GridButtonBase), new PropertyMetadata(false, OnHorizontalPropertyChanged));
        public bool Horizontal
        {
            get { return (bool)GetValue(HorizontalProperty); }
            set { SetValue(HorizontalProperty, value); }
        }
        private bool IsSet = false;
        private static void OnHorizontalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type, so the cast matches the owner.
            GridButtonBase v = d as GridButtonBase;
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
                // The value equals the one just applied, so this raises no further change and the
                // callback is not re-entered.
                v.SetCurrentValue(HorizontalProperty, e.NewValue);
            }
        }
        public GridButtonBase()
        {
            // Set before InitializeComponent so bindings declared in the XAML resolve against this
            // brush source from the start.
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void BtnButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies only when the change callback never ran, meaning Horizontal was never
            // changed from its default.
            if(!IsSet) SetCurrentValue(HorizontalProperty, false);

            // Only when imgHor has no Source: the caption is then centred and given a column span
            // of 3 so it fills the row.
            if (Horizontal && imgHor.Source == null)
            {
                tbkHorCaption.HorizontalAlignment = HorizontalAlignment.Center;
                Grid.SetColumnSpan(tbkHorCaption, 3);
            }
        }
    }
}
