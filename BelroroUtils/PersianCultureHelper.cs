/*
 * Gives a fa-IR culture the Persian calendar with Persian month and day names, for systems where
 * fa-IR still comes with the Gregorian one.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BelroroUtils
{
    public static class PersianCultureHelper
    {
        public static void SetPersianOptions(CultureInfo culture)
        {
            DateTimeFormatInfo info = culture.DateTimeFormat;
            PersianCalendar calendar = new PersianCalendar();
            // The format info takes 13 month names; the thirteenth stays empty.
            string[] months = PersianDate.MonthNames.Concat(new[] { "" }).ToArray();
            info.MonthNames = months;
            info.AbbreviatedMonthNames = months;
            info.MonthGenitiveNames = months;
            info.AbbreviatedMonthGenitiveNames = months;
            info.DayNames = new[] { "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };
            info.AbbreviatedDayNames = new[] { "ی", "د", "س", "چ", "پ", "ج", "ش" };
            info.ShortestDayNames = info.AbbreviatedDayNames;
            info.FirstDayOfWeek = System.DayOfWeek.Saturday;
            info.AMDesignator = "ق.ظ";
            info.PMDesignator = "ب.ظ";
            info.ShortDatePattern = "yyyy/MM/dd";

            // The Calendar setter takes only the culture's optional calendars; older fa-IR data
            // lacks the Persian one, so then the fields are set directly.
            bool optional = false;
            foreach (Calendar c in culture.OptionalCalendars)
                if (c is PersianCalendar)
                    optional = true;
            if (optional)
            {
                info.Calendar = calendar;
                return;
            }
            FieldInfo infoField = typeof(DateTimeFormatInfo).GetField("calendar", BindingFlags.NonPublic | BindingFlags.Instance);
            if (infoField != null)
                infoField.SetValue(info, calendar);
            FieldInfo cultureField = typeof(CultureInfo).GetField("calendar", BindingFlags.NonPublic | BindingFlags.Instance);
            if (cultureField != null)
                cultureField.SetValue(culture, calendar);
        }
    }
}
