/*
 * Holds one static AppBrush instance; SetBrush replaces its PrimaryBrush, so every user of that
 * field sees the change.
 */
using System.Windows.Media;

namespace DorlaVia.Source
{
    public static class ControlBrush
    {
        public static AppBrush AppBrush = new AppBrush();

        public static void SetBrush(SolidColorBrush color)
        {
            AppBrush.PrimaryBrush = color;
        }
    }
}
