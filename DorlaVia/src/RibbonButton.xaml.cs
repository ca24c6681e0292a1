/*
 * A captioned ribbon button that shows an image above wrapping caption text inside an inner
 * Button, whose clicks are raised again as this control's Click with the control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for RibbonButton.xaml
    /// </summary>
    public partial class RibbonButton : UserControl
    {
        /// <summary>
        /// Raised from the inner button's click with this control as sender, so handlers never see
        /// the inner button.
        /// </summary>
        public event RoutedEventHandler Click;
        public RibbonButton()
        {
            InitializeComponent();
        }
        public string Text { get { return tbkCaption.Text; } set { tbkCaption.Text = value; } }
        public ImageSource ImageSource { get { return imgIcon.Source; } set { imgIcon.Source = value; } }
        /// <summary>
        /// Disabling also drops the whole control to half opacity, which greys out the image and
        /// the caption together.
        /// </summary>
        public bool IsEnabled 
        {
            get { return btnButton.IsEnabled; }
            set
            {
                btnButton.IsEnabled = value;
                Opacity = value ? 1 : 0.5;
            }
        }
        private void btnButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }
}
