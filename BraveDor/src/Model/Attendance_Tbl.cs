/*
 * Maps rows of Attendance_Tbl, each a card number with a date string and a time string, and wraps
 * every query on that table in static methods that pass SQL text or objects to AccessDB. The
 * computed Date, Time and DateTime properties turn the stored strings into DateTime values each
 * time they are read. DeleteRepeatedRows collapses rows that share card, date and time into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroroUtils;
using System.Data;

namespace BraveDor.Model
{
    public class Attendance_Tbl
    {
        public int ID { get; set; }
        public int CardNo { get; set; }
        public string ADate { get; set; }
        public string ATime { get; set; }
        public DateTime Date
        {
            get
            {
                return PersianDate.ToDateTime(this.ADate);
            }
        }
        public DateTime Time
        {
            get
            {
                // ParseExact needs exactly two-digit hours and minutes and throws on anything
                // else; with no date in the pattern the result carries today's date, so only its
                // time part means anything.
                return DateTime.ParseExact(this.ATime, "HH:mm", null);
            }
        }
        public DateTime DateTime
        {
            get
            {
                // Convert.ToDateTime accepts looser time text than Time does; only its TimeOfDay
                // is added onto the converted date.
                return PersianDate.ToDateTime(this.ADate).Add(Convert.ToDateTime(this.ATime).TimeOfDay);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; null comes
        /// back as null, which string concatenation then turns into an empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static List<Attendance_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<Attendance_Tbl>("select * from Attendance_Tbl");
        }

        public static List<Attendance_Tbl> SelectByDateRange(string bd, string ed)
        {
            // BETWEEN on text compares strings, inclusive at both ends, so it follows calendar
            // order only when every stored date uses one zero-padded year/month/day layout.
            return AccessDB.ExecuteCommand<Attendance_Tbl>("select * from Attendance_Tbl WHERE ADate BETWEEN '" + EscapeSql(bd) + "' AND '" + EscapeSql(ed) + "' ORDER BY CardNo ASC, ADate ASC, ATime ASC;");
        }

        public static bool Insert(Attendance_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }
        public static bool Insert(DataTable tbl)
        {
            tbl.TableName = "Attendance_Tbl";
            return AccessDB.InsertDataTable(tbl);
        }

        public static List<Attendance_Tbl> GetDistinctRows()
        {
            // ID is not among the selected columns, so the returned objects carry no row identity
            // from the table.
            return AccessDB.ExecuteCommand<Attendance_Tbl>("SELECT DISTINCT CardNo, ADate, ATime FROM Attendance_Tbl ORDER BY ADate;");
        }

        public static bool Update(Attendance_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<Attendance_Tbl>(ID);
        }

        public static bool DeleteAll()
        {
            return AccessDB.DeleteAllCommand<Attendance_Tbl>();
        }

        public static void DeleteRepeatedRows()
        {
            // Within each CardNo, ADate, ATime group only the row with the largest ID survives:
            // IDs 5, 9 and 12 sharing a triple leave just 12. A row with a null in any of the
            // three gets a null MAX and is kept.
            AccessDB.ExecuteCommand<Attendance_Tbl>("DELETE * FROM Attendance_Tbl AS C1 WHERE ID <> (SELECT MAX(ID) FROM Attendance_Tbl AS C2 WHERE C2.CardNo = C1.CardNo and C2.ADate = C1.ADate and C2.ATime = C1.ATime);");
        }
    }
}
