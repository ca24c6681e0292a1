/*
 * Edits a decimal number in two digit-only text boxes, one for the whole part and one for the
 * fraction, which are joined by a dot. Text and Number split a value across the boxes when written
 * and join them when read, parsing with the invariant culture. Typed non-digits are blocked in
 * PreviewTextInput, and text that reaches a box any other way is stripped in TextChanged. Filling
 * a box moves focus onward, and each change in either box is passed on through NumberChanged.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorlaVia.Source;
using BelroroUtils;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for FloatNumberCtrl.xaml
    /// </summary>
    public partial class FloatNumberCtrl : UserControl
    {
        /// <summary>
        /// Matches each run of non-digit characters. It is used both to reject typed input and to
        /// strip text already in a box.
        /// </summary>
        private static Regex regex = new Regex("[^0-9]+");
        public event TextChangedEventHandler NumberChanged;
        

        public FloatNumberCtrl()
        {
            // Set before InitializeComponent, so the DataContext is in place when the XAML content
            // is built.
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }



        public int SingleLength 
        {
            get { return tbxSingle.MaxLength; }
            set { tbxSingle.MaxLength = value; }
        }
        public int DecimalLength
        {
            get { return tbxDecimal.MaxLength; }
            set { tbxDecimal.MaxLength = value; }
        }

        
        public float Number 
        {
            get 
            {
                // Stays 0 when the joined text does not parse, for example when both boxes are
                // empty and the text is just ".".
                float t=0;
                try
                {
                    t = float.Parse(this.Text,CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (System.Exception)
                {
                }
                return t;
            }

            set 
            {
                try
                {
                    // Example: 3.25f formats as "3.25", giving "3" and "25". A whole value such as
                    // 5f has no dot, so the fraction box gets "0".
                    var fields = value.ToString(CultureInfo.InvariantCulture.NumberFormat).Split('.');
                    
                    this.tbxSingle.Text = fields[0];
                    this.tbxDecimal.Text = fields.Length > 1 ? fields[1] : "0";
                }
                catch (Exception e)
                {
                    tbxSingle.Text = "0";
                    tbxDecimal.Text = "0";
                }
            }
        }
        
        public string Text 
        {
            get 
            {
                return tbxSingle.Text + "." + tbxDecimal.Text;
            }
            set 
            {
                try
                {
                    // A null value throws here, and both boxes then fall back to "0".
                    var fields = value.Split('.');
                    this.tbxSingle.Text = fields[0];
                    this.tbxDecimal.Text = fields.Length > 1 ? fields[1] : "0";
                }
                catch (Exception e)
                {
                    tbxSingle.Text = "0";
                    tbxDecimal.Text = "0";
                }
            }
        }
        private void TbxSingle_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Handled is true when the typed text holds any non-digit, which keeps it out of
                // the box. The dot is blocked as well, since each part has its own box.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
            }
        }

        private void TbxSingle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning Text here raises TextChanged again only if something was stripped; the
            // second pass finds nothing left to remove. The caret keeps its distance from the end,
            // as assigning Text moves it to the start.
            int caret = tbxSingle.CaretIndex - tbxSingle.Text.Length;
            tbxSingle.Text = regex.Replace(tbxSingle.Text, string.Empty);
            tbxSingle.CaretIndex = Math.Max(0, tbxSingle.Text.Length + caret);
            if (tbxSingle.Text.Length == SingleLength)
            {
                tbxDecimal.Focus();
            }
            // The sender passed on is the inner text box, not this control.
            if (NumberChanged != null)
                NumberChanged(sender, e);
        }

        private void tbxDecimal_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
            }
        }

        private void tbxDecimal_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example: "12a34" with the caret after "a" gives -2. After stripping, "1234" puts the
            // caret at 2, right after "12".
            int caret = tbxDecimal.CaretIndex - tbxDecimal.Text.Length;
            tbxDecimal.Text = regex.Replace(tbxDecimal.Text, string.Empty);
            tbxDecimal.CaretIndex = Math.Max(0, tbxDecimal.Text.Length + caret);
            // The empty check stops a cleared box from counting as full when DecimalLength is 0,
            // the TextBox default.
            if (!string.IsNullOrEmpty(tbxDecimal.Text) && (tbxDecimal.Text.Length == this.DecimalLength))
            {
                Utils.GoToNextControl();
            }
            if (NumberChanged != null)
                NumberChanged(sender, e);
        }
    }
}
