/*
 * Persian (Shamsi) dates on System.Globalization.PersianCalendar. Dates as text are zero-padded
 * yyyy/MM/dd; week columns start on Saturday (0) and end on Friday (6).
 */
using System;
using System.Globalization;

namespace BelroroUtils
{
    public static class PersianDate
    {
        private static readonly PersianCalendar pc = new PersianCalendar();

        internal static readonly string[] MonthNames =
        {
            "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور",
            "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند"
        };

        // Saturday first, as the week columns.
        private static readonly string[] DayNames =
        {
            "شنبه", "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه"
        };

        public static int GetYear(DateTime date)
        {
            return pc.GetYear(date);
        }

        public static int GetMonth(DateTime date)
        {
            return pc.GetMonth(date);
        }

        public static int GetDay(DateTime date)
        {
            return pc.GetDayOfMonth(date);
        }

        public static int GetPersianYear(DateTime date)
        {
            return GetYear(date);
        }

        public static int GetPersianMonth(DateTime date)
        {
            return GetMonth(date);
        }

        public static int GetPersianDay(DateTime date)
        {
            return GetDay(date);
        }

        /// <summary>The name of Persian month 1..12.</summary>
        public static string GetMonth(int month)
        {
            return MonthNames[month - 1];
        }

        /// <summary>The weekday name of a System.DayOfWeek number (Sunday = 0).</summary>
        public static string GetDay(int dayOfWeek)
        {
            return DayNames[GetDayNo(dayOfWeek)];
        }

        /// <summary>The weekday name of a week column (Saturday = 0).</summary>
        public static string GetPersianDay(int dayNo)
        {
            return DayNames[dayNo];
        }

        /// <summary>The week column (Saturday = 0 .. Friday = 6) of a System.DayOfWeek number.</summary>
        public static int GetDayNo(int dayOfWeek)
        {
            return (dayOfWeek + 1) % 7;
        }

        public static int GetDayNoPersianDate(int year, int month, int day)
        {
            return GetDayNo((int)pc.GetDayOfWeek(pc.ToDateTime(year, month, day, 0, 0, 0, 0)));
        }

        public static int GetLastDayOfMonth(int year, int month)
        {
            return pc.GetDaysInMonth(year, month);
        }

        /// <summary>The date of Persian text "y{sep}M{sep}d", or null when the text is no date.</summary>
        public static DateTime? GetPersianDate(string date, char separator)
        {
            if (string.IsNullOrEmpty(date))
                return null;
            string[] parts = date.Split(separator);
            int y, m, d;
            if (parts.Length != 3 || !int.TryParse(parts[0], out y) || !int.TryParse(parts[1], out m) || !int.TryParse(parts[2], out d))
                return null;
            if (y < 1 || y > 9378 || m < 1 || m > 12 || d < 1 || d > pc.GetDaysInMonth(y, m))
                return null;
            return pc.ToDateTime(y, m, d, 0, 0, 0, 0);
        }

        public static DateTime ToDateTime(string date)
        {
            return ShamsiToMilady(date, '/');
        }

        public static DateTime ShamsiToMilady(string date, char separator)
        {
            string[] parts = date.Split(separator);
            return pc.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0);
        }

        public static string MiladyToShamsi(DateTime date)
        {
            return GetYear(date).ToString("0000") + "/" + GetMonth(date).ToString("00") + "/" + GetDay(date).ToString("00");
        }

        public static string MiladyToShamsiDot(DateTime date)
        {
            return MiladyToShamsi(date).Replace('/', '.');
        }

        /// <summary>The weekday name of Persian text yyyy/MM/dd.</summary>
        public static string GetDayOfWeek(string date)
        {
            return GetDay((int)ToDateTime(date).DayOfWeek);
        }
    }
}
