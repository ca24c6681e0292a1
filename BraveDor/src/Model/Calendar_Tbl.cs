/*
 * Maps Calendar_Tbl rows, each a year, month and day stored as separate integers, and wraps that
 * table's queries in static methods over AccessDB. Date and DateString rebuild one date text from
 * the three parts on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroroUtils;

namespace BraveDor.Model
{
    public class Calendar_Tbl
    {
        public int ID { get; set; }
        public int DYear { get; set; }
        public int DMonth { get; set; }
        public int DDay { get; set; }
        public DateTime Date
        {
            get
            {
                // Builds year/month/day text with month and day padded to two digits (month 3
                // becomes 03) and converts it through PersianDate.ToDateTime; DateString builds
                // the same text without converting it.
                return PersianDate.ToDateTime(this.DYear.ToString() + "/" + this.DMonth.ToString("00") + "/" + this.DDay.ToString("00"));
            }
        }
        public string DateString
        {
            get
            {
                return this.DYear.ToString() + "/" + this.DMonth.ToString("00") + "/" + this.DDay.ToString("00");
            }
        }

        public static List<Calendar_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<Calendar_Tbl>("select * from Calendar_Tbl");
        }

        public static List<Calendar_Tbl> SelectByYear(int year)
        {
            // The integer is written into the SQL as plain digits, so no quoting or escaping is
            // needed.
            return AccessDB.ExecuteCommand<Calendar_Tbl>("select * from Calendar_Tbl where DYear=" + year.ToString() + ";");
        }

        public static List<Calendar_Tbl> SelectByDate(int y, int m, int d)
        {
            // All three parts must match exactly; unpadded digits are used here because the
            // columns hold integers, not text.
            return AccessDB.ExecuteCommand<Calendar_Tbl>("select * from Calendar_Tbl where DYear=" + y.ToString() + " and DMonth=" + m.ToString() + " and DDay=" + d.ToString() + ";");
        }

        public static bool Insert(Calendar_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(Calendar_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<Calendar_Tbl>(ID);
        }
    }
}
