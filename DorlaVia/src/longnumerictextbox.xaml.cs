/*
 * Wraps one text box that accepts only digits and exposes its content as a long, with a caption
 * and forwarded alignment and brush properties. Typed text, and the whole text on each change, are
 * passed through Utils.CheckNonstandardDigits before non-digits are rejected or stripped. A full
 * box calls Utils.GoToNextControl, and each change is raised again as NumberChanged.
 */
using DorlaVia.Source;
using BelroroUtils;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for LongNumericTextBox.xaml
    /// </summary>
    public partial class LongNumericTextBox : UserControl
    {
        private static Regex regex = new Regex("[^0-9]+");
        public event TextChangedEventHandler NumberChanged;
        public LongNumericTextBox()
        {
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }

        /// <summary>
        /// TextBox treats 0 as no limit. With 0, the auto-advance in TbxNum_TextChanged never
        /// fires, because non-empty text cannot have length 0.
        /// </summary>
        public int MaxLength
        {
            get { return tbxNum.MaxLength; }
            set { tbxNum.MaxLength = value; }
        }

        public long Number
        {
            // Returns 0 when the text is empty or outside the long range, such as any 20-digit
            // number.
            get { long t=0;
                try
                {
                    t = long.Parse(tbxNum.Text);
                }
                catch (System.Exception)
                {
                }
                return t;
            }
            set { tbxNum.Text = value.ToString(); }
        }

        public string Text
        {
            get { return tbxNum.Text; }
            set { tbxNum.Text = value; }
        }
        public string Caption
        {
            get { return tbkCaption.Text; }
            set { tbkCaption.Text = value; }
        }
        public HorizontalAlignment TextAlignment
        {
            get { return tbxNum.HorizontalContentAlignment; }
            set { tbxNum.HorizontalContentAlignment = value; }
        }
        /// <summary>
        /// Hides the inherited UserControl property and forwards the value to the inner text box.
        /// </summary>
        public System.Windows.Media.Brush Background
        {
            get { return tbxNum.Background; }
            set { tbxNum.Background = value; }
        }
        public System.Windows.Media.Brush Foreground
        {
            get { return tbxNum.Foreground; }
            set { tbxNum.Foreground = value; }
        }
        private void TbxNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Typed text is rejected when it still holds a non-digit after
                // CheckNonstandardDigits. Exceptions are passed to ErrorHandler instead of
                // reaching the caller.
                e.Handled = regex.IsMatch(Utils.CheckNonstandardDigits(e.Text));
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void TbxNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Normalises foreign digits before stripping, so they are kept as Latin digits instead
            // of being deleted.
            // The caret keeps its distance from the end, as assigning Text moves it to the start.
            int caret = tbxNum.CaretIndex - tbxNum.Text.Length;
            tbxNum.Text = regex.Replace(Utils.CheckNonstandardDigits(tbxNum.Text), string.Empty);
            tbxNum.CaretIndex = Math.Max(0, tbxNum.Text.Length + caret);
            // Example with MaxLength 10: the tenth digit calls GoToNextControl.
            if (!string.IsNullOrEmpty(tbxNum.Text) && (tbxNum.Text.Length == this.MaxLength))
            {
                Utils.GoToNextControl();
            }
            if (NumberChanged != null)
                NumberChanged(sender, e);
        }
        public void FocusTextBox()
        {
            tbxNum.Focus();
        }
    }
}
