/*
 * Holds one per-person summary of attendance totals for a FirstDate to LastDate period, with every
 * counter kept as whole minutes, and wraps the MonthlyWork_Tbl queries in static methods over
 * AccessDB. The ...Hour properties format those minutes as hours:minutes text, Lowtime derives a
 * net figure from four counters, and PersonnelName resolves a name through the static
 * PersonnelList, which callers must fill before reading names. The batch select and delete build
 * one SQL statement that matches the period exactly and ORs together the IDs of the given
 * personnel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroroUtils;
using System.Data;

namespace BraveDor.Model
{
    public class MonthlyWork_Tbl
    {
        /// <summary>
        /// Shared by every instance; PersonnelName yields an empty string until this list is
        /// assigned or when no entry has a matching ID.
        /// </summary>
        public static List<Personnel_Tbl> PersonnelList;
        public int ID { get; set; }
        public int PersonnelID { get; set; }
        public string FirstDate { get; set; }
        public string LastDate { get; set; }
        public int Presence { get; set; }
        public int AllPresence { get; set; }
        public int Delay { get; set; }
        public int Hurry { get; set; }
        public int OvertimeAllow { get; set; }
        public int OvertimeNotAllow { get; set; }
        public int OvertimeHoliday { get; set; }
        public int NotAllowExit { get; set; }
        public int Mission { get; set; }
        public int Leave { get; set; }

        public string DelayHour
        {
            get
            {
                // Hours include whole days so totals past a day keep counting: 1500 minutes is 1
                // day 1 hour, shown as 25:00; D2 pads to two digits but never cuts, so 6000
                // minutes gives 100:00. The other ...Hour properties use the same formatting.
                var ts = TimeSpan.FromMinutes(this.Delay);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string HurryHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.Hurry);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string OvertimeAllowHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.OvertimeAllow);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string OvertimeNotAllowHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.OvertimeNotAllow);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string OvertimeHolidayHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.OvertimeHoliday);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string NotAllowExitHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.NotAllowExit);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string PresenceHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.Presence);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string AllPresenceHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.AllPresence);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public string PersonnelName
        {
            get
            {
                if (PersonnelList != null)
                {
                    // Searches the list on every read; if IDs repeat, the first matching entry
                    // wins.
                    Personnel_Tbl pr = PersonnelList.Where(r => r.ID == this.PersonnelID).FirstOrDefault();
                    if (pr != null)
                    {
                        return pr.SearchName;
                    }
                }
                return "";
            }
        }

        public int Lowtime
        {
            get
            {
                // Sums Delay, Hurry and NotAllowExit, subtracts OvertimeAllow and floors at zero:
                // 30 + 20 + 10 - 45 gives 15, while an OvertimeAllow of 100 gives 0.
                int t = this.Delay + this.Hurry + this.NotAllowExit - this.OvertimeAllow;
                if (t < 0) return 0;
                return t;
            }
        }

        public string LowtimeHour
        {
            get
            {
                var ts = TimeSpan.FromMinutes(this.Lowtime);
                return ((ts.Hours + (ts.Days * 24)).ToString("D2") + ":" + ts.Minutes.ToString("D2"));
            }
        }

        public int PMT;             // PerMission Time
        public string PerMissionTime
        {
            get
            {
                // Zero shows as blank rather than 0:00; otherwise the hours come from TotalHours
                // without padding, so 75 minutes gives 1:15 where the ...Hour properties would
                // give 01:15. PerLeaveTime and PerOverTime follow the same rule.
                if (this.PMT == 0) return "";
                var ts = TimeSpan.FromMinutes(this.PMT);
                return ((int)ts.TotalHours).ToString() + ":" + ts.Minutes.ToString("D2");
            }
        }

        public int PLT;             // Permission Leave Time
        public string PerLeaveTime
        {
            get
            {
                if (this.PLT == 0) return "";
                var ts = TimeSpan.FromMinutes(this.PLT);
                return ((int)ts.TotalHours).ToString() + ":" + ts.Minutes.ToString("D2");
            }
        }

        public int POT;
        public string PerOverTime
        {
            get
            {
                if (this.POT == 0) return "";
                var ts = TimeSpan.FromMinutes(this.POT);
                return ((int)ts.TotalHours).ToString() + ":" + ts.Minutes.ToString("D2");
            }
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static List<MonthlyWork_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<MonthlyWork_Tbl>("select * from MonthlyWork_Tbl");
        }

        public static List<MonthlyWork_Tbl> SelectByPersonnelID(int id)
        {
            return AccessDB.ExecuteCommand<MonthlyWork_Tbl>("select * from MonthlyWork_Tbl where PersonnelID=" + id.ToString() + ";");
        }

        public static List<MonthlyWork_Tbl> SelectByDateAndPersonnel(string fdate, string ldate, List<Personnel_Tbl> pList)
        {
            // Returns early because the final append below reads pList[i] and would throw on an
            // empty list; a null list throws on Count.
            if (pList.Count == 0) return new List<MonthlyWork_Tbl>();
            // FirstDate and LastDate must equal the stored period exactly; this is not a range
            // overlap test.
            string cmd = "SELECT * FROM MonthlyWork_Tbl WHERE FirstDate = '" + EscapeSql(fdate) + "' AND LastDate = '" + EscapeSql(ldate) + "' AND (";
            int i;
            // Every ID but the last gets a trailing OR, and the loop leaves i at Count - 1 for the
            // closing term: IDs 4 and 7 give (PersonnelID=4 OR PersonnelID=7);.
            for (i = 0; i < pList.Count - 1; i++)
            {
                cmd += "PersonnelID=" + pList[i].ID + " OR ";
            }
            cmd += "PersonnelID=" + pList[i].ID + ");";
            return AccessDB.ExecuteCommand<MonthlyWork_Tbl>(cmd);
        }

        public static bool Insert(MonthlyWork_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }
        public static bool Insert(DataTable tbl)
        {
            // Overwrites the name of the caller's table so InsertDataTable receives
            // MonthlyWork_Tbl as the target name.
            tbl.TableName = "MonthlyWork_Tbl";
            return AccessDB.InsertDataTable(tbl);
        }

        public static bool Update(MonthlyWork_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<MonthlyWork_Tbl>(ID);
        }

        public static bool DeleteByDateRangeAndPersonnel(string fdate, string ldate, List<Personnel_Tbl> pList)
        {
            // Returns false for an empty list or for any exception while building or running the
            // statement, and true otherwise, including when no row matched.
            if (pList.Count == 0) return false;
            try
            {
                string cmd = "DELETE FROM MonthlyWork_Tbl WHERE FirstDate = '" + EscapeSql(fdate) + "' AND LastDate = '" + EscapeSql(ldate) + "' AND (";
                int i;
                for (i = 0; i < pList.Count - 1; i++)
                {
                    cmd += "PersonnelID=" + pList[i].ID + " OR ";
                }
                cmd += "PersonnelID=" + pList[i].ID + ");";
                AccessDB.ExecuteCommand<MonthlyWork_Tbl>(cmd);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool DeleteAll()
        {
            return AccessDB.DeleteAllCommand<MonthlyWork_Tbl>();
        }
    }
}
