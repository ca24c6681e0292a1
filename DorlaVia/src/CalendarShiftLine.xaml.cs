/*
 * Places one shift bar by its left and right x coordinates, colours it through Stroke and shows
 * the start and end time strings in two text blocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for CalendarShiftLine.xaml
    /// </summary>
    public partial class CalendarShiftLine : UserControl
    {
        /// <summary>
        /// Left offset of the bar; X2 is computed from it plus the bar's width.
        /// </summary>
        private double x1;

        public CalendarShiftLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// X1 moves the bar without changing its Width, so the right end moves with it. Set X1
        /// before X2.
        /// </summary>
        public double X1
        {
            get { return x1; }
            set
            {
                x1 = value;
                Canvas.SetLeft(borLine, value);
            }
        }

        /// <summary>
        /// X2 is stored as a width relative to X1: X1=100 then X2=250 gives Width 150. X2 below X1
        /// gives a negative Width, which WPF rejects.
        /// </summary>
        public double X2
        {
            get { return x1 + borLine.Width; }
            // Width is X2 minus the current X1, so X1 must be set first: X1 100 then X2 160 gives
            // a width of 60.
            set { borLine.Width = value - x1; }
        }

        public Brush Stroke
        {
            get { return borLine.Background; }
            set { borLine.Background = value; }
        }

        public string StartTime
        {
            get { return tbkSTime.Text; }
            set { tbkSTime.Text = value; }
        }

        public string EndTime
        {
            get { return tbkETime.Text; }
            set { tbkETime.Text = value; }
        }
    }
}
