/*
 * An icon-only button wrapped in a user control. The image source goes straight to the inner
 * Image, and clicks on the inner Button are raised again as this control's own Click event, with
 * the control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for RibbonSmallButton.xaml
    /// </summary>
    public partial class RibbonSmallButton : UserControl
    {
        public event RoutedEventHandler Click;
        public RibbonSmallButton()
        {
            InitializeComponent();
        }
        public ImageSource ImageSource { get { return imgIcon.Source; } set { imgIcon.Source = value; } }
        /// <summary>
        /// Both the icon and the whole control are set to 0.5 opacity, so a disabled icon renders
        /// at about a quarter of its full opacity.
        /// </summary>
        public bool IsEnabled
        {
            get { return btnButton.IsEnabled; }
            set
            {
                btnButton.IsEnabled = value;
                if (value==true)
                {
                    imgIcon.Opacity = 1;
                    Opacity = 1;
                }
                else
                {
                    imgIcon.Opacity = 0.5;
                    Opacity = 0.5;
                }
            }
        }

        private void btnButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }
}
