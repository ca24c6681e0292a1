/*
 * Positions and labels a horizontal bar on a canvas. X1 moves the bar's left edge, and X2 sets its
 * right edge through the bar's width. The start time, end time and fill brush pass straight
 * through to child elements.
 */
namespace DorlaVia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using DorlaVia.Source;
    using System.Windows.Media.Effects;
    using System.Windows.Controls.Primitives;
    using MessageBox = System.Windows.MessageBox;
    using Button = System.Windows.Controls.Button;
    using DataFormats = System.Windows.DataFormats;
    using DataObject = System.Windows.DataObject;
    using Point = System.Windows.Point;
    using Popup = System.Windows.Controls.Primitives.Popup;
    using Rectangle = System.Windows.Shapes.Rectangle;
    /// <summary>
    /// CalendarShiftLine.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarShiftLine : UserControl
    {
        /// <summary>
        /// Cached left edge, kept equal to the bar's Canvas.Left so X2 can be worked out without
        /// reading the attached property.
        /// </summary>
        private double x1;
        public double X1
        {
            get { return x1; }
            set
            {
                x1 = value;
                Canvas.SetLeft(borLine , value);
            }
        }

        /// <summary>
        /// The right edge is held as a width relative to x1, so set X1 before X2. X1=40 then X2=100
        /// gives width 60, but X2=100 then X1=40 leaves width 100 and the bar ends at 140. X2 must
        /// not be below X1.
        /// </summary>
        public double X2
        {
            get { return this.x1 + borLine.Width; }
            set { this.borLine.Width = value - this.x1; }
        }

        public Brush Stroke
        {
            get{return borLine.Background;}
            set{borLine.Background=value;}
        }

        public String StartTime
        {
            get { return tbkSTime.Text; }
            set {tbkSTime.Text = value;}
        }

        public String EndTime
        {
            get { return tbkETime.Text; }
            set { tbkETime.Text = value; }
        }

        public CalendarShiftLine()
        {
            InitializeComponent();
        }
    }
}
