/*
 * Checks PersianDate's conversions between Shamsi text and DateTime, its month lengths in leap and
 * common years, its null result for text that is not a valid date, and its Saturday-first week
 * numbering and Persian day and month names.
 */
using System;
using BelroroUtils;
using Xunit;

namespace Tests.BelroroUtils
{
    public class PersianDateTests
    {
        [Fact]
        public void Shamsi_and_milady_dates_convert_both_ways_as_padded_text()
        {
            // 1403/01/01, the first day of that Persian year, fell on 20 March 2024. The char
            // argument is the separator the text is split on.
            Assert.Equal(new DateTime(2024, 3, 20), PersianDate.ShamsiToMilady("1403/01/01", '/'));
            Assert.Equal(new DateTime(2024, 4, 1), PersianDate.ToDateTime("1403/01/13"));
            // The time of day is dropped, and month and day come back zero-padded to two digits.
            Assert.Equal("1403/01/13", PersianDate.MiladyToShamsi(new DateTime(2024, 4, 1, 17, 30, 0)));
            Assert.Equal("1403.01.01", PersianDate.MiladyToShamsiDot(new DateTime(2024, 3, 20)));
            Assert.Equal(1403, PersianDate.GetYear(new DateTime(2024, 10, 1)));
            Assert.Equal(7, PersianDate.GetMonth(new DateTime(2024, 10, 1)));
            Assert.Equal(10, PersianDate.GetDay(new DateTime(2024, 10, 1)));
        }

        [Fact]
        public void Month_ends_follow_the_persian_calendar_and_leap_years()
        {
            Assert.Equal(31, PersianDate.GetLastDayOfMonth(1403, 6));
            Assert.Equal(30, PersianDate.GetLastDayOfMonth(1403, 7));
            Assert.Equal(30, PersianDate.GetLastDayOfMonth(1403, 12));
            // Esfand has 30 days in 1403 but 29 in 1402, so 1402/12/30 gives null below while
            // 1403.12.30 gives 20 March 2025.
            Assert.Equal(29, PersianDate.GetLastDayOfMonth(1402, 12));
            Assert.Equal(new DateTime(2025, 3, 20), PersianDate.GetPersianDate("1403.12.30", '.'));
            Assert.Null(PersianDate.GetPersianDate("1402/12/30", '/'));
        }

        [Theory]
        [InlineData("")]
        [InlineData(null)]
        [InlineData("1403/13/01")]
        [InlineData("1403/01")]
        [InlineData("14o3/01/01")]
        public void Text_that_is_no_date_gives_null(string text)
        {
            // Empty text, null, month 13, a missing day and a letter inside the year all give null
            // rather than an exception.
            Assert.Null(PersianDate.GetPersianDate(text, '/'));
        }

        [Fact]
        public void Week_columns_start_on_saturday_and_end_on_friday()
        {
            // Columns run from Saturday as 0 to Friday as 6, so 1403/01/01, a Wednesday, lands in
            // column 4.
            Assert.Equal(0, PersianDate.GetDayNo((int)DayOfWeek.Saturday));
            Assert.Equal(1, PersianDate.GetDayNo((int)DayOfWeek.Sunday));
            Assert.Equal(6, PersianDate.GetDayNo((int)DayOfWeek.Friday));
            // 1403/01/01 was a Wednesday.
            Assert.Equal(4, PersianDate.GetDayNoPersianDate(1403, 1, 1));
            Assert.Equal("چهارشنبه", PersianDate.GetDayOfWeek("1403/01/01"));
            Assert.Equal("شنبه", PersianDate.GetDay((int)DayOfWeek.Saturday));
            Assert.Equal("جمعه", PersianDate.GetPersianDay(6));
            Assert.Equal("اسفند", PersianDate.GetMonth(12));
        }
    }
}
