/*
 * Draws one shift as a positioned bar on a Canvas, with optional start and end labels and a
 * right-click menu. The bar's left and top come from X1 and Y1 as Canvas attached properties,
 * while X2 and Y2 size the inner border relative to them, so the start coordinates must be set
 * before the end ones. Choosing Delete raises Delete with the attached Shift object as sender
 * rather than the control.
 */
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
        public event RoutedEventHandler Delete;
        public event RoutedEventHandler Repeat;
        public event RoutedEventHandler InsertAfter;
        public event RoutedEventHandler InsertBefore;
        /// <summary>
        /// These are the raw coordinate fields, and writing them directly skips the Canvas
        /// placement and sizing done by the properties below.
        /// </summary>
        public double x1, x2, y1, y2;
        bool worktime;
        public double X1
        {
            set
            {
                x1 = value;
                Canvas.SetLeft(this, value);
            }
            get { return x1; }
        }
        public double X2
        {
            set
            {
                x2 = value;
                // Width is the span from x1: for example, X1 = 40 followed by X2 = 160 gives a
                // 120-wide bar. Setting X2 first uses the old x1.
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
        public double Y2
        {
            set
            {
                y2 = value;
                // Height likewise depends on y1 having been set first.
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
        /// <summary>
        /// Delete and the other menu events pass this Shift as the sender and null event args.
        /// </summary>
        public Shift Shift;
        public bool HasIntersection;
        public Brush Stroke { get => linLine.Background; set => linLine.Background = value; }
        public string Start { set => tbkStart.Text = value; }
        public string End { set => tbkEnd.Text = value; }
        public ShiftLine()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only work-time bars show the start and end text. Otherwise the label grid is collapsed
        /// so it takes no space.
        /// </summary>
        public bool IsWorkTime
        {
            get => worktime;
            set
            {
                worktime = value;
                if (value == true)
                {
                    griTxt.Visibility = Visibility.Visible;
                }
                else
                {
                    griTxt.Visibility = Visibility.Collapsed;
                }
            }
        }
        public Visibility DisplayMenu { get => menContex.Visibility; set => menContex.Visibility = value; }
        private void menDelete_Click(object sender, RoutedEventArgs e)
        {
            Delete?.Invoke(Shift, null);
        }

        private void menRepeat_Click(object sender, RoutedEventArgs e)
        {
            Repeat?.Invoke(Shift, null);
        }

        private void menInsertAfter_Click(object sender, RoutedEventArgs e)
        {
            InsertAfter?.Invoke(Shift, null);
        }

        private void menInsertBefore_Click(object sender, RoutedEventArgs e)
        {
            InsertBefore?.Invoke(Shift, null);

        }
    }
}
