/*
 * Checks several BelroroUtils helpers: the codes CheckRange returns, the turning of Persian and
 * Arabic digits into ASCII, ToDataTable on a list of objects, and ErrorHandler writing to today's
 * error log when told not to show the error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using BelroroUtils;
using Xunit;

namespace Tests.BelroroUtils
{
    public class UtilsTests
    {
        [Theory]
        [InlineData("", -2)]
        [InlineData(null, -2)]
        [InlineData("1a", -2)]
        [InlineData("0", -1)]
        [InlineData("1", 0)]
        [InlineData("31", 0)]
        [InlineData("32", 1)]
        public void CheckRange_tells_empty_below_inside_and_above(string text, int expected)
        {
            // With the range 1..31: empty, null or non-numeric text gives -2, a value below the
            // range -1, a value inside it (both bounds included) 0, and a value above it 1.
            Assert.Equal(expected, Utils.CheckRange(text, 1, 31));
        }

        [Fact]
        public void Persian_and_arabic_digits_become_ascii_and_the_rest_stays()
        {
            Assert.Equal("1403/01/09", Utils.CheckNonstandardDigits("۱۴۰۳/۰۱/۰۹"));
            Assert.Equal("0123456789", Utils.CheckNonstandardDigits("٠١٢٣٤٥٦٧٨٩"));
            Assert.Equal("ab 7", Utils.CheckNonstandardDigits("ab 7"));
        }

        private class Row
        {
            public int ID { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Nullable, so the test can see that the column takes the underlying int type and that
            /// a missing value is stored as DBNull.
            /// </summary>
            public int? Minutes { get; set; }
        }

        [Fact]
        public void A_list_becomes_a_table_with_a_column_per_property_and_nulls_as_dbnull()
        {
            DataTable table = new List<Row> { new Row { ID = 1, Name = "a", Minutes = 5 }, new Row { ID = 2 } }.ToDataTable();

            Assert.Equal(new[] { "ID", "Name", "Minutes" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName });
            // Minutes is declared int? yet its column is int. Below, the second row's unset Name
            // reads back as DBNull.Value.
            Assert.Equal(typeof(int), table.Columns["Minutes"].DataType);
            Assert.Equal(5, table.Rows[0]["Minutes"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["Name"]);
        }

        [Fact]
        public void A_handled_error_is_logged_without_showing_it()
        {
            // A fresh GUID makes the text unique, so finding it proves this call wrote it,
            // whatever else today's log holds.
            string mark = Guid.NewGuid().ToString("N");
            ErrorHandler.ErrorHandle(new InvalidOperationException(mark), false);

            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Errors", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Assert.Contains(mark, File.ReadAllText(log));
        }
    }
}
