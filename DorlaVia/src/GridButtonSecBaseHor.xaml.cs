/*
 * Button that shows either a vertical or a horizontal layout of icon and caption, chosen by the
 * Horizontal dependency property. It forwards the inner button's click as its own Click event,
 * with this control as sender. The data context is set to the shared ControlBrush.AppBrush object
 * before the markup is built. Loaded applies the default orientation when none was set, and widens
 * the caption when the horizontal layout has no image.
 */
namespace DorlaVia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DorlaVia.Source;
    using System.Windows.Media.Animation;
    /// <summary>
    /// GridButtonSecBaseHor.xaml 的交互逻辑
    /// </summary>
    public partial class GridButtonSecBaseHor : UserControl
    {
        public GridButtonSecBaseHor()
        {
            this.DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }
        public event RoutedEventHandler Click;

        public Brush BackColor
        {
            get { return btnButton.Background; }
            set { btnButton.Background = value; }
        }
        public Brush ForeColor
        {
            get { return tbkText.Foreground; }
            set { tbkText.Foreground = value; }
        }
        public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(String), typeof(GridButtonSecBaseHor));
        public String Icon
        {
            get { return (String)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(String), typeof(GridButtonSecBaseHor));
        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to false, and the change callback runs only when the value actually changes, so
        /// a value left at false never reaches it.
        /// </summary>
        public static readonly DependencyProperty HorizontalProperty =
        DependencyProperty.Register("Horizontal", typeof(Boolean), typeof(GridButtonSecBaseHor),
        new PropertyMetadata(false, OnHorizontalPropertyChanged));
        public Boolean Horizontal
        {
            get { return (Boolean)GetValue(HorizontalProperty); }
            set { SetValue(HorizontalProperty, value); }
        }
        /// <summary>
        /// For true it shows griHor and hides griVer, and for false the reverse. It then marks
        /// IsSet so Loaded knows an orientation has already been applied.
        /// </summary>
        static void OnHorizontalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridButtonSecBaseHor gbs = d as GridButtonSecBaseHor;
            // The new value is a boxed Boolean and is cast directly, so only the true case picks
            // the horizontal grid.
            if (e.NewValue != null)
            {
                if ((Boolean)e.NewValue == true)
                {
                    gbs.griVer.Visibility = Visibility.Hidden;
                    gbs.griHor.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    gbs.griVer.Visibility =System.Windows.Visibility.Visible;
                    gbs.griHor.Visibility = System.Windows.Visibility.Hidden;
                }
                gbs.IsSet = true;
                gbs.SetCurrentValue(HorizontalProperty, e.NewValue);
            }
        }
        /// <summary>
        /// Set only by the change callback; it tells Loaded whether to write the default
        /// orientation.
        /// </summary>
        Boolean IsSet = false;
        private void BtnButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only when the callback never ran does Loaded write false as the current value.
            // SetCurrentValue keeps any binding or local setting on the property in place.
            if (!IsSet)
            {
                this.SetCurrentValue(HorizontalProperty, false);
            }
            // When the horizontal layout has no image source, the caption is centered and spread
            // across three grid columns.
            if (Horizontal && imgHor.Source == null)
            {
                tbkHorCaption.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                Grid.SetColumnSpan(tbkHorCaption, 3);
            }
        }

    }
}
