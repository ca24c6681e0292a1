/*
 * Provides a duration entry control made of an hour text box and a minute text box that together
 * hold a total number of minutes. Only digits can be typed, focus moves on once a box is full, and
 * each box is clamped when it loses focus. The changing flag is set while Minutes writes both
 * boxes, so programmatic updates neither move focus nor raise TimeChanged.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for HourMinutePicker.xaml
    /// </summary>
    public partial class HourMinutePicker : UserControl
    {
        public HourMinutePicker()
        {
            this.DataContext = DorlaVia.Source.ControlBrush.AppBrush;
            InitializeComponent();

            // Writes 00 into both boxes through the setter, so the control never starts with empty
            // text.
            Minutes = 0;
        }

        #region Event

        /// <summary>
        /// Raised only for user edits, always with null event arguments, so handlers should read
        /// Minutes instead.
        /// </summary>
        public event TextChangedEventHandler TimeChanged;

        #endregion Event

        #region Property

        private bool isreadonly = false;

        /// <summary>
        /// Textbox is readonly
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isreadonly;
            }
            set
            {
                isreadonly = value;
                tbxHou.IsReadOnly = value;
                tbxMin.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Set only by the Minutes setter; while true, both TextChanged handlers return without
        /// doing anything.
        /// </summary>
        public bool changing = false;

        public int Minutes
        {
            get
            {
                try
                {
                    int hou = 0;
                    int min = 0;
                    // A failed parse, such as empty text, leaves 0, so "02" and "30" give 150 and
                    // an empty hour box with "30" gives 30.
                    int.TryParse(tbxHou.Text, out hou);
                    int.TryParse(tbxMin.Text, out min);
                    return (hou * 60) + min;
                }
                catch { return 0; }
            }
            set
            {
                changing = true;
                // Negative values are written as their absolute value: -90 and 90 both give "01"
                // and "30", and 1500 gives "25" and "00".
                tbxHou.Text = (Math.Abs(value) / 60).ToString("00");
                tbxMin.Text = (Math.Abs(value) % 60).ToString("00");
                changing = false;
            }
        }

        /// <summary>
        /// Limits only the hour box, and the hour TextChanged handler uses it to decide when to
        /// jump to the minutes.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return tbxHou.MaxLength;
            }
            set
            {
                tbxHou.MaxLength = value;
            }
        }

        #endregion Property

        #region Events Hendler

        private void TbxMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit, so such input is dropped.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxHou_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Next control is receiving.
        /// It occures when two digits are entered.
        /// </summary>
        private void TbxMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!changing)
            {
                if (!string.IsNullOrEmpty(tbxMin.Text) && tbxMin.Text.Length == 2)
                {
                    BelroroUtils.Utils.GoToNextControl();
                }

                TimeChanged?.Invoke(this, null);
            }
        }

        private void TbxMin_LostFocus(object sender, RoutedEventArgs e)
        {
            // A result of -1 resets the text to 00 and 1 resets it to 59; any other result leaves
            // the typed text as it is.
            var check = BelroroUtils.Utils.CheckRange(tbxMin.Text, 0, 59);
            if (check == -1)
            {
                tbxMin.Text = "00";
            }
            else if (check == 1)
            {
                tbxMin.Text = "59";
            }
        }

        private void TbxHou_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same clamping as the minute box with a 0 to 999 check; a result of 1 writes 99.
            var check = BelroroUtils.Utils.CheckRange(tbxHou.Text, 0, 999);
            if (check == -1)
            {
                tbxHou.Text = "00";
            }
            else if (check == 1)
            {
                tbxHou.Text = "99";
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Opacity = 1;
            }
            else
            {
                this.Opacity = 0.7;
            }
        }

        private void TbxHou_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void TbxMin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void tbxHou_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!changing)
            {
                // Focus jumps to the minutes once the hour text reaches MaxLength; with MaxLength
                // 0, non-empty text never matches.
                if (!string.IsNullOrEmpty(tbxHou.Text) && tbxHou.Text.Length == MaxLength)
                {
                    tbxMin.Focus();
                }

                TimeChanged?.Invoke(this, null);
            }
        }

        #endregion Events Hendler
    }
}
