/*
 * Comparisons of dates and times used when permissions are matched with work days and absences.
 */
using System;

namespace BelroroUtils
{
    public static class DateTimeUtils
    {
        public static DateTime Min(DateTime a, DateTime b)
        {
            return a < b ? a : b;
        }

        public static DateTime Max(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }

        /// <summary>True when date lies from begin to end, both ends included.</summary>
        public static bool Between(DateTime date, DateTime begin, DateTime end)
        {
            return date >= begin && date <= end;
        }

        /// <summary>
        /// Minutes that the spans b1-e1 and b2-e2 share; negative when they don't meet, 0 when
        /// they only touch.
        /// </summary>
        public static double TimeOverlap(DateTime b1, DateTime e1, DateTime b2, DateTime e2)
        {
            return Min(e1, e2).Subtract(Max(b1, b2)).TotalMinutes;
        }
    }
}
