/*
 * Wraps one text box that accepts only digits and exposes its content as an int, with a caption
 * and forwarded alignment and brush properties. Typed text, and the whole text on each change, are
 * passed through Utils.CheckNonstandardDigits before non-digits are rejected or stripped. A full
 * box calls Utils.GoToNextControl, each change is raised as NumberChanged, and focus given to the
 * control is passed to the inner box.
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
    /// Interaction logic for NumericTextBox.xaml
    /// </summary>
    public partial class NumericTextBox : UserControl
    {
        private static Regex regex = new Regex("[^0-9]+");
        public event TextChangedEventHandler NumberChanged;

        public NumericTextBox()
        {
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
        }

        /// <summary>
        /// 0, the TextBox default, means no limit and turns off the auto-advance.
        /// </summary>
        public int MaxLength 
        {
            get { return tbxNum.MaxLength; }
            set { tbxNum.MaxLength = value; }
        }

        public int Number 
        {
            get 
            {
                // Returns 0 for empty text or for a value outside the int range, such as
                // "3000000000".
                int t = 0;
                try
                {
                    t = int.Parse(tbxNum.Text);
                }
                catch (Exception)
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
        /// Has the same target as TextAlignment. It hides the inherited property, so setting it
        /// through this type aligns the inner box's content.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return tbxNum.HorizontalContentAlignment; }
            set { tbxNum.HorizontalContentAlignment = value; }
        }
        public Brush Background 
        {
            get { return tbxNum.Background; }
            set { tbxNum.Background = value; }
        }
        public Brush Foreground
        {
            get { return tbxNum.Foreground; }
            set { tbxNum.Foreground = value; }
        }

        private void TbxNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Handled is true when the normalised text still holds a non-digit, which keeps it
                // out of the box. Exceptions go to ErrorHandler.
                e.Handled = regex.IsMatch(Utils.CheckNonstandardDigits(e.Text));
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void TbxNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Normalising before stripping keeps foreign digits as Latin digits instead of
            // deleting them.
            // The caret keeps its distance from the end, as assigning Text moves it to the start.
            int caret = tbxNum.CaretIndex - tbxNum.Text.Length;
            tbxNum.Text = regex.Replace(Utils.CheckNonstandardDigits(tbxNum.Text), string.Empty);
            tbxNum.CaretIndex = Math.Max(0, tbxNum.Text.Length + caret);
            // Example with MaxLength 4: the fourth digit calls GoToNextControl. The empty check
            // stops a cleared box from matching when MaxLength is 0.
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

        /// <summary>
        /// GotFocus also bubbles up from tbxNum itself. The null check covers the time before
        /// InitializeComponent has set the field.
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbxNum != null)
                tbxNum.Focus();
        }
    }
}
