/*
 * A text box for decimal numbers. Number parses and formats with the invariant culture, so the dot
 * is the decimal separator whatever the machine's settings, and typed input is screened by a
 * regular expression before it reaches the box. Every text change is forwarded as NumberChanged.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for DoubleNumberCtrl.xaml
    /// </summary>
    public partial class DoubleNumberCtrl : UserControl
    {
        public event TextChangedEventHandler NumberChanged;
        public int MaxLength { get { return tbxNumber.MaxLength; } set { tbxNumber.MaxLength = value; } }
        public double Number
        {
            get
            {
                // Unparsable or empty text yields 0, so "abc" and "" both read as 0, while "2.5"
                // reads as 2.5.
                double d = 0;
                try
                {
                    d = double.Parse(Text, CultureInfo.InvariantCulture.NumberFormat);
                }
                catch { }
                return d;
            }
            set
            {
                try
                {
                    // 2.5 is written as "2.5" regardless of the current culture.
                    tbxNumber.Text = value.ToString(CultureInfo.InvariantCulture.NumberFormat);
                }
                catch
                {
                    tbxNumber.Text = "0";
                }
            }
        }
        public string Text
        {
            get { return tbxNumber.Text; }
            set
            {
                try
                {
                    tbxNumber.Text = value;
                }
                catch
                {
                    tbxNumber.Text = "0";
                }
            }
        }
        static Regex regex = new Regex(@"^-?\d+(?:\.\d*)?$");

        public DoubleNumberCtrl()
        {
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
        }

        private void tbxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            NumberChanged?.Invoke(sender, e);
        }

        private void tbxNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // The whole text must be a number, a trailing dot allowed while typing. With text
                // present, the text as it would read after the input is tested; otherwise the typed
                // characters are tested. No match marks the input handled, so it is not inserted.
                if (!string.IsNullOrEmpty(tbxNumber.Text))
                    e.Handled = !regex.IsMatch(tbxNumber.Text.Remove(tbxNumber.SelectionStart, tbxNumber.SelectionLength).Insert(tbxNumber.SelectionStart, e.Text));
                else
                    e.Handled = !regex.IsMatch(e.Text);
            }
            catch { }
        }
    }
}
