/*
 * An hours-and-minutes entry built from two digit-only text boxes and exposed as a single total in
 * minutes. Typing moves focus forward automatically and raises TimeChanged on each user edit,
 * while the Minutes setter writes both boxes under the changing flag so programmatic updates stay
 * silent. Leaving a box checks its text against a range.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorlaVia.Source;
using BelroroUtils;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for HourMinutePicker.xaml
    /// </summary>
    public partial class HourMinutePicker : UserControl
    {
        public event TextChangedEventHandler TimeChanged;
        /// <summary>
        /// Set while Minutes writes the boxes. Both TextChanged handlers skip focus movement and
        /// TimeChanged while it is true.
        /// </summary>
        public bool changing = false;
        private bool isreadonly = false;

        public bool IsReadOnly
        {
            get => isreadonly;
            set
            {
                isreadonly = value;
                tbxHou.IsReadOnly = value;
                tbxMin.IsReadOnly = value;
            }
        }
        /// <summary>
        /// Empty or unparsable boxes count as zero through TryParse. For example, "02" and "15"
        /// give 2 * 60 + 15 = 135.
        /// </summary>
        public int Minutes
        {
            get
            {
                try
                {
                    int h = 0, m = 0;
                    int.TryParse(tbxHou.Text, out h);
                    int.TryParse(tbxMin.Text, out m);
                    return h * 60 + m;
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                changing = true;
                // The sign is dropped, so -135 and 135 both show as "02" and "15". Hours above 99
                // produce three digits.
                tbxHou.Text = (Math.Abs(value) / 60).ToString("00");
                tbxMin.Text = (Math.Abs(value) % 60).ToString("00");
                changing = false;
            }
        }

        /// <summary>
        /// Applies only to the hour box, and it is also the length that triggers the jump to the
        /// minute box.
        /// </summary>
        public int MaxLength
        {
            get { return tbxHou.MaxLength; }
            set { tbxHou.MaxLength = value; }
        }

        public HourMinutePicker()
        {
            DataContext = ControlBrush.AppBrush;
            InitializeComponent();
            Minutes = 0;
        }

        private void TbxMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text that contains a non-digit character is discarded.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxHou_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (changing == false)
            {
                // Two digits complete the minutes, so focus moves on through
                // Utils.GoToNextControl.
                if (!string.IsNullOrEmpty(tbxMin.Text) && tbxMin.Text.Length == 2)
                    Utils.GoToNextControl();
                TimeChanged?.Invoke(this, null);
            }
        }

        private void TbxMin_LostFocus(object sender, RoutedEventArgs e)
        {
            // A CheckRange result of -1 resets the box to "00" and a result of 1 caps it at "59",
            // while other results keep the typed text.
            int result = Utils.CheckRange(tbxMin.Text, 0, 59);
            if (result == -1)
            {
                tbxMin.Text = "00";
            }
            else if (result == 1)
            {
                tbxMin.Text = "59";
            }
        }

        private void TbxHou_LostFocus(object sender, RoutedEventArgs e)
        {
            int result = Utils.CheckRange(tbxHou.Text, 0, 999);
            if (result == -1)
            {
                tbxHou.Text = "00";
            }
            else if (result == 1)
            {
                tbxHou.Text = "99";
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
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
            // Space does not reach PreviewTextInput in a WPF TextBox, so it is blocked here
            // instead.
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        private void TbxMin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        private void tbxHou_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (changing == false)
            {
                if (!string.IsNullOrEmpty(tbxHou.Text) && tbxHou.Text.Length == MaxLength)
                    tbxMin.Focus();
                TimeChanged?.Invoke(this, null);
            }
        }
    }
}
