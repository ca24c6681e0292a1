/*
 * Checks DateTimeUtils' interval arithmetic on one fixed day: TimeOverlap gives the minutes two
 * ranges share, which is zero for ranges that only touch and, for ranges apart, the gap as a
 * negative number. Between counts both of its ends as inside.
 */
using System;
using BelroroUtils;
using Xunit;

namespace Tests.BelroroUtils
{
    public class DateTimeUtilsTests
    {
        private static DateTime At(int h, int m = 0) => new DateTime(2024, 3, 20, h, m, 0);

        [Fact]
        public void TimeOverlap_is_the_shared_minutes_zero_when_touching_and_negative_when_apart()
        {
            // 8–10 and 9–12 share 9–10, so 60. Further down, 8–9 and 10–11 lie an hour apart, so
            // -60.
            Assert.Equal(60, DateTimeUtils.TimeOverlap(At(8), At(10), At(9), At(12)));
            Assert.Equal(30, DateTimeUtils.TimeOverlap(At(8), At(12), At(9), At(9, 30)));
            Assert.Equal(0, DateTimeUtils.TimeOverlap(At(8), At(9), At(9), At(10)));
            Assert.Equal(-60, DateTimeUtils.TimeOverlap(At(8), At(9), At(10), At(11)));
        }

        [Fact]
        public void Between_includes_both_ends()
        {
            Assert.True(DateTimeUtils.Between(At(8), At(8), At(9)));
            Assert.True(DateTimeUtils.Between(At(9), At(8), At(9)));
            Assert.False(DateTimeUtils.Between(At(9, 1), At(8), At(9)));
            Assert.False(DateTimeUtils.Between(At(7, 59), At(8), At(9)));
        }
    }
}
