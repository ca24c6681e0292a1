/*
 * Provides a time entry control that splits an "HH:mm" or "HH:mm:ss" string across digit-only text
 * boxes for hours, minutes and, optionally, seconds. A Text value is pushed into the boxes by
 * OnTextPropertyChanged. On focus loss, the boxes are zero-padded and joined back into Text, while
 * the public changing flag is set so that write does not overwrite the boxes. Second shows or
 * hides the seconds box and picks the format that Time reads and writes. Focus moves on after two
 * typed digits, each box clamps its value when it loses focus, and TimeChanged is raised after
 * each rebuild.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelroroUtils;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// Called when [text property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker ctl = d as TimePicker;
            if (e.NewValue != null)
            {
                ctl.SetCurrentValue(TextProperty, e.NewValue);
                if (ctl.Text != null)
                {
                    if (!string.IsNullOrEmpty(ctl.Text))
                    {
                        // Splitting decides the fill, e.g. "07:05:09" fills all three boxes, while
                        // "07:05" fills hours and minutes and sets seconds to "00"; any other part
                        // count, such as "7", leaves the boxes untouched.
                        string[] fd = ctl.Text.Split(':');
                        if (fd != null)
                        {
                            // While changing is true, the new Text was built from the boxes
                            // themselves, so they are left as the user typed them.
                            if (!ctl.changing)
                            {
                                if (fd.Length == 3)
                                {
                                    ctl.tbxSec.Text = fd[2];
                                    ctl.tbxMin.Text = fd[1];
                                    ctl.tbxHou.Text = fd[0];
                                }
                                else if (fd.Length == 2)
                                {
                                    ctl.tbxSec.Text = "00";
                                    ctl.tbxMin.Text = fd[1];
                                    ctl.tbxHou.Text = fd[0];
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty Text clears every box, which is how the constructor's Text = ""
                        // starts the control blank.
                        if (!ctl.changing)
                        {
                            ctl.tbxSec.Text = "";
                            ctl.tbxMin.Text = "";
                            ctl.tbxHou.Text = "";
                        }
                    }
                }
            }
            else
            {
                // A null value, the property default, also clears the boxes unless a rebuild is in
                // progress.
                if (!ctl.changing)
                {
                    ctl.tbxSec.Text = "";
                    ctl.tbxMin.Text = "";
                    ctl.tbxHou.Text = "";
                }
            }
        }

        /// <summary>
        /// The text property defines the value of the TimePicker in the format HH:mm:ss with hours in 24 hours format
        /// This enables animation, styling, binding, etc...        
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TimePicker), 
            new PropertyMetadata(null, new PropertyChangedCallback(OnTextPropertyChanged)));

        /// <summary>
        /// The flag is copied onto all three boxes, so this setter only works once
        /// InitializeComponent has created them.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isreadonly; }
            set
            {
                isreadonly = value;
                tbxHou.IsReadOnly = value;
                tbxMin.IsReadOnly = value;
                tbxSec.IsReadOnly = value;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Parsing always goes through Text, not through the boxes, so it reflects the last rebuild
        /// or assignment.
        /// </summary>
        public DateTime Time
        {
            get
            {
                // An empty Text is first replaced by zero time, which also fills the boxes through
                // OnTextPropertyChanged. ParseExact needs exactly two digits per field, so a Text
                // such as "7:05" throws FormatException. The date part of the result is the
                // current date.
                if (Second)
                {
                    if (string.IsNullOrEmpty(Text))
                        Text = "00:00:00";
                    return DateTime.ParseExact(Text, "HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    if (string.IsNullOrEmpty(Text))
                        Text = "00:00";
                    return DateTime.ParseExact(Text, "HH:mm", CultureInfo.InvariantCulture);
                }
            }
            // Only the 24-hour time of the value is kept, e.g. 14:30:45 becomes "14:30" when
            // Second is false and "14:30:45" when it is true.
            set
            {
                if (Second)
                    Text = value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                else
                    Text = value.ToString("HH:mm", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the hour.
        /// </summary>
        /// <value>
        /// The hour.
        /// </value>
        public int Hour
        {
            // Reads the hour box directly, so unsaved typing is included; an empty box gives 0,
            // and text that is not an integer makes int.Parse throw.
            get
            {
                if (string.IsNullOrEmpty(tbxHou.Text))
                    return 0;
                else
                    return int.Parse(tbxHou.Text);
            }
        }
        /// <summary>
        /// Gets the minute.
        /// </summary>
        /// <value>
        /// The minute.
        /// </value>
        public int Minute
        {
            // Same rules as Hour, applied to the minute box.
            get
            {
                if (string.IsNullOrEmpty(tbxMin.Text))
                    return 0;
                else
                    return int.Parse(tbxMin.Text);
            }
        }

        /// <summary>
        /// Called when [second property changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnSecondPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker ctl = d as TimePicker;
            if (e.NewValue != null)
            {
                ctl.SetCurrentValue(SecondProperty, e.NewValue);
                // The null check skips the layout change if the named parts do not exist yet.
                if (ctl.tbxSec != null)
                {
                    if (ctl.Second)
                    {
                        ctl.tbxSec.Visibility = Visibility.Visible;
                        ctl.tbkDDot.Visibility = Visibility.Visible;
                        // A star width gives the seconds column a proportional share of the space;
                        // width 0 removes it from the layout.
                        ctl.colSec.Width = new GridLength(1, GridUnitType.Star);
                    }
                    else
                    {
                        ctl.tbxSec.Visibility = Visibility.Collapsed;
                        ctl.tbkDDot.Visibility = Visibility.Collapsed;
                        ctl.colSec.Width = new GridLength(0);
                    }
                }
            }
        }

        /// <summary>
        /// The second property determines, if the "Second" textbox is used.
        /// </summary>
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register(
            "Second", typeof(bool), typeof(TimePicker), new PropertyMetadata(false, new PropertyChangedCallback(OnSecondPropertyChanged))
        );

        /// <summary>
        /// Gets or sets a value indicating whether [second].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [second]; otherwise, <c>false</c>.
        /// </value>
        public bool Second
        {
            get { return (bool)GetValue(SecondProperty); }
            set { SetValue(SecondProperty, value); }
        }

        /// <summary>
        /// Second normally still has its default false here, and the changed callback does not run
        /// for a default, so this constructor applies the initial seconds layout itself.
        /// </summary>
        public TimePicker()
        {
            DataContext = Source.ControlBrush.AppBrush;
            InitializeComponent();
            // Setting Text to "" moves the property off its null default and clears the boxes
            // through the callback.
            Text = "";
            if (Second)
            {
                tbxSec.Visibility = Visibility.Visible;
                tbkDDot.Visibility = Visibility.Visible;
                colSec.Width = GridLength.Auto;
            }
            else
            {
                tbxSec.Visibility = Visibility.Collapsed;
                tbkDDot.Visibility = Visibility.Collapsed;
                colSec.Width = new GridLength(0);
            }
        }

        /// <summary>
        /// Raised from UserControl_LostFocus with null event arguments after Text has been rebuilt.
        /// </summary>
        public event TextChangedEventHandler TimeChanged;

        /// <summary>
        /// True only while UserControl_LostFocus writes Text, telling OnTextPropertyChanged not to
        /// write back into the boxes.
        /// </summary>
        public bool changing = false;
        private bool isreadonly = false;

        private void TbxSec_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any non-digit in the typed text marks the input as handled, so it is dropped; spaces
            // are blocked separately in the PreviewKeyDown handlers.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxHou_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TbxSec_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A second digit in the seconds box moves on through Utils.GoToNextControl.
            if (tbxSec.Text.Length == 2)
                Utils.GoToNextControl();
        }

        private void TbxMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tbxMin.Text))
            {
                // Two minute digits move focus to seconds when it is shown; otherwise focus leaves
                // the control through Utils.GoToNextControl.
                if (tbxMin.Text.Length == 2)
                {
                    if (Second)
                        tbxSec.Focus();
                    else
                        Utils.GoToNextControl();
                }
            }
        }

        private void TbxHou_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Two hour digits move focus to the minute box.
            if (tbxHou.Text.Length == 2)
                tbxMin.Focus();
        }

        private void TbxSec_LostFocus(object sender, RoutedEventArgs e)
        {
            // A CheckRange result of -1 sets the box to "00" and 1 sets it to "59"; any other
            // result keeps the text.
            int ret = Utils.CheckRange(tbxSec.Text, 0, 59);
            if (ret == -1)
                tbxSec.Text = "00";
            else if (ret == 1)
                tbxSec.Text = "59";
        }

        private void TbxMin_LostFocus(object sender, RoutedEventArgs e)
        {
            // The same clamping as for seconds, with the bounds 0 to 59.
            int ret = Utils.CheckRange(tbxMin.Text, 0, 59);
            if (ret == -1)
                tbxMin.Text = "00";
            else if (ret == 1)
                tbxMin.Text = "59";
        }

        private void TbxHou_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hours are clamped to 0 to 23, so a result of 1 sets "23".
            int ret = Utils.CheckRange(tbxHou.Text, 0, 23);
            if (ret == -1)
                tbxHou.Text = "00";
            else if (ret == 1)
                tbxHou.Text = "23";
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // The flag must be set before Text is written, because the property callback runs
            // synchronously during the assignment.
            changing = true;
            // PadLeft turns "7" into "07" and an empty box into "00", e.g. hours "7", minutes "5"
            // and an empty seconds box give "07:05:00".
            if (Second)
                Text = tbxHou.Text.PadLeft(2, '0') + ":" + tbxMin.Text.PadLeft(2, '0') + ":" + tbxSec.Text.PadLeft(2, '0');
            else
                Text = tbxHou.Text.PadLeft(2, '0') + ":" + tbxMin.Text.PadLeft(2, '0');
            changing = false;

            if (TimeChanged != null)
                TimeChanged(this, null);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A disabled control is shown at 60% opacity.
            if (IsEnabled)
                Opacity = 1;
            else
                Opacity = .6;
        }

        private void TbxHou_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected here on key down, since the PreviewTextInput digit filter is not
            // relied on for it.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void TbxMin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void TbxSec_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }
    }
}
