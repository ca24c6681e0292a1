/*
 * Keeps a text box limited to typed digits and shows its number with thousands grouping after
 * every change. The Text dependency property holds the number without grouping, while tbxNum shows
 * the grouped form. GetValue turns the display back into a whole number. The editing flag is
 * shared by the Text setter and the TextChanged handler, so text written by the code itself is not
 * reformatted again or reported through NumberChanged.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for AmountTextBox.xaml
    /// </summary>
    public partial class AmountTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),typeof(AmountTextBox),new FrameworkPropertyMetadata(""));
        /// <summary>
        /// Any run of characters other than 0 to 9 matches, so typed input holding anything else is
        /// refused.
        /// </summary>
        static Regex regex = new Regex("[^0-9]+");

        bool editing = false;
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                // While editing is true, TbxNum_TextChanged neither regroups nor raises
                // NumberChanged. A value that does not parse leaves the display unchanged but is
                // still stored in Text.
                editing = true;
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        var num = double.Parse(value);
                        tbxNum.Text = string.Format("{0:#,##0.##}", num);
                        tbxNum.Select(tbxNum.Text.Length, 0);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    tbxNum.Text = "0";
                }
                editing = false;
                SetValue(TextProperty, value);
            }
        }
        public int MaxLength
        {
            get
            {
                return tbxNum.MaxLength;
            }
            set
            {
                tbxNum.MaxLength = value;
            }
        }
        public int Number
        {
            get
            {
                return (int)GetValue();
            }
            set
            {
                // Writing tbxNum.Text here runs TbxNum_TextChanged, which regroups the digits,
                // updates Text and raises NumberChanged.
                tbxNum.Text = value.ToString();
            }
        }


        public double GetValue()
        {
            double amount = 0;
            try
            {
                // Grouping commas are stripped before parsing, text that still fails gives 0, and
                // the cast truncates, so "1,234.9" yields 1234.
                amount = double.Parse(tbxNum.Text.Replace(",", string.Empty));
            }
            catch { }
            return (int)amount;
        }
        public event TextChangedEventHandler NumberChanged;
        public AmountTextBox()
        {
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
        }
        private void TbxNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception)
            {
            }
        }

        private void TbxNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!editing)
                {
                    editing = true;
                    // Rewriting tbxNum.Text raises this handler again, and editing being true
                    // makes that nested call return at once. The caret is then moved to the end so
                    // typing continues after the last digit.
                    tbxNum.Text = string.Format("{0:#,##0.##}", GetValue());
                    tbxNum.Select(tbxNum.Text.Length, 0);
                    // Typed input reaches Text too, as the number without grouping.
                    SetCurrentValue(TextProperty, GetValue().ToString());
                    if (NumberChanged != null)
                    {
                        NumberChanged.Invoke(sender, e);
                    }
                    editing = false;
                }
            }
            catch { }
        }
    }
}
