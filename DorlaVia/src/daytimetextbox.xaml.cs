/*
 * Shows a minute count in a text box as days, hours and minutes, where one day is DayLength
 * minutes. The text is formatted only when Minutes is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for DayTimeTextBox.xaml
    /// </summary>
    public partial class DayTimeTextBox : UserControl
    {
        public DayTimeTextBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Minutes in one display day, 440 by default. Changing it does not reformat text that is
        /// already shown.
        /// </summary>
        public int DayLength { get; set; } = 8 * 55;
        int minutes;
        public int Minutes
        {
            get { return minutes; }
            set
            {
                minutes = value;
                if (DayLength > 0)
                {
                    // Example with the default 440: 1000 gives day 2 and remainder 120, so hour 2
                    // and minute 0, shown as 02, the day label, then 02:00.
                    int day = value / DayLength;
                    int mod = value % DayLength;
                    int hour = mod / 60;
                    int min = mod % 60;

                    tbxDayTime.Text = day.ToString("00") + " روز - " + hour.ToString("00") + ":" + min.ToString("00");
                }
                else
                {
                    // With DayLength zero or negative, only hours and minutes are shown, so 135
                    // becomes 02:15.
                    int hour = value / 60;
                    int min = value % 60;
                    tbxDayTime.Text = hour.ToString("00") + ":" + min.ToString("00");
                }
            }
        }

        /// <summary>
        /// Empties the text but leaves Minutes at its last value.
        /// </summary>
        public void Clear() 
        {
            tbxDayTime.Text = null;
        }
    }
}
