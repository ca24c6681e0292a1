/*
 * A user control placed on a Canvas as the line for one Shift. X1 and Y1 set its position, X2 and
 * Y2 set its size, and it has start and end labels and a context menu. Each menu choice raises
 * Delete, Repeat, InsertAfter or InsertBefore with the Shift as the sender and null event
 * arguments, so handlers find the shift through the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorlaVia.Source;

namespace DorlaVia
{
	/// <summary>
	/// Interaction logic for ShiftLine.xaml
	/// </summary>
	public partial class ShiftLine : UserControl
	{
		private bool worktime;
		public double x1;
		public double x2;
		public Double y1;
		public Double y2;
		public Shift Shift;
		public Boolean HasIntersection;

		public event RoutedEventHandler Delete;
		public event RoutedEventHandler Repeat;
		public event RoutedEventHandler InsertAfter;
		public event RoutedEventHandler InsertBefore;

		public double X1
		{
			set
			{
				x1 = value;
				Canvas.SetLeft(this, value);
			}
			get { return x1; }
		}

		/// <summary>
		/// The width is computed from the current x1, so X1 must be set before X2. For example,
		/// X1=40 then X2=100 gives a width of 60, while setting them in the reverse order uses the
		/// old x1.
		/// </summary>
		public double X2
		{
			set
			{
				x2 = value;
				linLine.Width = value - x1;
			}
			get { return x2; }
		}

		public double Y1
		{
			set
			{
				y1 = value;
				Canvas.SetTop(this, value);
			}
			get { return y1; }
		}

		/// <summary>
		/// The height is derived from y1 in the same way, so Y1 must be set before Y2.
		/// </summary>
		public double Y2
		{
			set
			{
				y2 = value;
				linLine.Height = value - y1;
			}
			get { return y2; }
		}

		public double FontSize
		{
			get { return tbkStart.FontSize; }
			set
			{
				tbkEnd.FontSize = value;
				tbkStart.FontSize = value;
			}
		}

		public Brush Stroke
		{
			set { linLine.Background = value; }
			get { return linLine.Background; }
		}

		public string Start
		{
			set { tbkStart.Text = value; }
		}

		public string End
		{
			set { tbkEnd.Text = value; }
		}

		/// <summary>
		/// Switches griTxt between Visible and Collapsed, so when it is hidden it takes no layout
		/// space.
		/// </summary>
		public Boolean IsWorkTime
		{
			set
			{
				worktime = value;
				if (value) griTxt.Visibility = Visibility.Visible;
				else griTxt.Visibility = Visibility.Collapsed;
			}
			get { return worktime; }
		}

		public Visibility DisplayMenu
		{
			set { menContex.Visibility = value; }
			get { return menContex.Visibility; }
		}

		public ShiftLine()
		{
			InitializeComponent();
		}

		private void menDelete_Click(object sender, RoutedEventArgs e)
		{
			if (Delete != null)
				Delete(Shift, null);
		}

		private void menRepeat_Click(object sender, RoutedEventArgs e)
		{
			if (Repeat != null)
				Repeat(Shift, null);
		}

		private void menInsertAfter_Click(object sender, RoutedEventArgs e)
		{
			if (InsertAfter != null)
				InsertAfter(Shift, null);
		}

		private void menInsertBefore_Click(object sender, RoutedEventArgs e)
		{
			if (InsertBefore != null)
				InsertBefore(Shift, null);
		}
	}
}
