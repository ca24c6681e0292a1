/*
 * A user control that wraps an inner button, a caption and an icon. Clicks on the inner button are
 * raised again as this control's Click event, with this control as the sender.
 */
using System;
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
		public event RoutedEventHandler Click;

		public RibbonButton()
		{
			InitializeComponent();
		}

		private void btnButton_Click(object sender, RoutedEventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		public string Text
		{
			set { tbkCaption.Text = value; }
			get { return tbkCaption.Text; }
		}

		public System.Windows.Media.ImageSource ImageSource
		{
			set { imgIcon.Source = value; }
			get { return imgIcon.Source; }
		}

		/// <summary>
		/// Enables or disables the inner button and dims the image, the caption and the whole
		/// control together. When disabled, the icon renders at 0.5 × 0.5 = 0.25 effective opacity.
		/// </summary>
		public Boolean IsEnabled
		{
			set
			{
				btnButton.IsEnabled = value;
				if (value)
				{
					imgIcon.Opacity = 1;
					tbkCaption.Opacity = 1;
					this.Opacity = 1;
				}
				else
				{
					imgIcon.Opacity = 0.5;
					tbkCaption.Opacity = 0.5;
					this.Opacity = 0.5;
				}

			}
			get { return btnButton.IsEnabled; }
		}
	}
}
