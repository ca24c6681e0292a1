/*
 * Maps each table of an attendance database to a class: its properties hold the columns, and its
 * static methods pass SQL text, an object or a DataTable to the generic AccessDB helpers for
 * reading, inserting, updating, deleting and counting. Computed read-only properties on top of the
 * columns turn minute counts into "H:MM" text, numeric or letter codes into display labels,
 * "HH:mm" strings into DateTime values, and date strings into day names through PersianDate.
 * DailyWork_Tbl, IOInfo_Tbl and Permission_Tbl resolve person names through a static
 * PersonnelList, and WorkCalendarDetail_Tbl resolves shift names through a static ShiftTypeList.
 * Callers must assign these lists before those properties are read, or the properties return empty
 * text or null. Several queries build their WHERE clauses by string concatenation, doubling single
 * quotes in date arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using BelroroUtils;

namespace BraveDor.Model
{
    #region Device_Tbl

    /// <summary>
    /// A device row; DType selects the label in TypeName, and the static methods forward directly
    /// to AccessDB.
    /// </summary>
    public class Device_Tbl
    {
        public int ID { get; set; }
        public int DType { get; set; }
        public string DName { get; set; }
        public int DNumber { get; set; }
        public string IP { get; set; }
        public int Port { get; set; }
        public string Pass { get; set; }
        /// <summary>
        /// Codes 0 to 9 each have their own label; any other value gets the same "None" as code 0.
        /// </summary>
        public string TypeName
        {
            get
            {
                switch (DType)
                {
                    case 0: return "None";
                    case 1: return "ZK";
                    case 2: return "BioStar";
                    case 3: return "Fk";
                    case 4: return "Pishgaman";
                    case 5: return "Jahan Gostar";
                    case 6: return "Anvis";
                    case 7: return "Zenlaza Timax";
                    case 8: return "Zenlaza Finger Print";
                    case 9: return "Zenlaza Face";
                    default: return "None";
                }
            }
        }

        public static List<Device_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<Device_Tbl>("select * from Device_Tbl");
        }

        public static bool Insert(Device_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(Device_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<Device_Tbl>(ID);
        }

        public static int GetCount()
        {
            // The row count comes from AccessDB for this type's table, with no filter.
            return AccessDB.GetTableRowsCount<Device_Tbl>();
        }
    }

    #endregion

    #region DailyWork_Tbl

    /// <summary>
    /// One computed attendance day per person and date; the int columns hold minutes, and each
    /// matching "...Hour" property shows them as text.
    /// </summary>
    public class DailyWork_Tbl
    {
        /// <summary>
        /// Shared by every instance and null until a caller assigns it; PersonnelName searches it
        /// on each read.
        /// </summary>
        public static List<Personnel_Tbl> PersonnelList = null;

        /// <summary>
        /// These three totals are plain fields rather than properties, and they start at 0; the
        /// Per... properties show blank text while they stay 0.
        /// </summary>
        public int PMT = 0;//Permission Mission Total
        public int PLT = 0;//Permission Leave Total
        public int POT = 0;//Permission Overtime Total

        public int ID { get; set; }
        public int PersonnelID { get; set; }
        public string WorkDate { get; set; }
        public string FirstEnter { get; set; }
        public string LastExit { get; set; }
        public string IOText { get; set; }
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
        public int Status { get; set; }

        /// <summary>
        /// Hours are taken from TotalHours, so they do not wrap at 24. For example, 135 minutes
        /// gives "2:15" and 1500 minutes gives "25:00", with minutes always padded to two digits.
        /// </summary>
        public string DelayHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(Delay);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string HurryHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(Hurry);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string OvertimeAllowHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(OvertimeAllow);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string OvertimeNotAllowHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(OvertimeNotAllow);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string OvertimeHolidayHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(OvertimeHoliday);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string NotAllowExitHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(NotAllowExit);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string PresenceHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(Presence);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string AllPresenceHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(AllPresence);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        /// <summary>
        /// Unknown Status codes fall back to the same label as Present (0).
        /// </summary>
        public string StatusName
        {
            get
            {
                switch (Status)
                {
                    case (int)DailyWorkStatus.Present: return "حاضر";
                    case (int)DailyWorkStatus.Incomplete: return "ناقص";
                    case (int)DailyWorkStatus.Absence: return "غیبت";
                    case (int)DailyWorkStatus.Holiday: return "تعطیل";
                    case (int)DailyWorkStatus.Leave: return "مرخصی";
                    case (int)DailyWorkStatus.Mission: return "ماموریت";
                    default: return "حاضر";
                }
            }
        }

        /// <summary>
        /// Casts in both directions without checking, so a stored code outside DailyWorkStatus
        /// still comes back as an enum value.
        /// </summary>
        public DailyWorkStatus StatusEnum
        {
            get
            {
                return (DailyWorkStatus)Status;
            }
            set
            {
                Status = (int)value;
            }
        }

        /// <summary>
        /// Does a linear search of the shared list on each read. Returns the person's SearchName,
        /// or empty text if the list is unset or holds no matching ID.
        /// </summary>
        public string PersonnelName
        {
            get
            {
                if (PersonnelList != null)
                {
                    var item = PersonnelList.Where(r => r.ID == PersonnelID).FirstOrDefault();
                    if (item != null)
                        return item.SearchName;
                }

                return "";
            }
        }

        /// <summary>
        /// Adds delay, early leave and unpermitted exit, then subtracts permitted overtime, and
        /// never goes below zero. For example, 10 + 5 + 20 - 15 gives 20, while 10 + 5 + 20 - 60
        /// gives 0.
        /// </summary>
        public int Lowtime
        {
            get
            {
                var result = Delay + Hurry + NotAllowExit - OvertimeAllow;
                if (result < 0)
                    result = 0;

                return result;
            }
        }

        public string LowtimeHour
        {
            get
            {
                var timeSpan = TimeSpan.FromMinutes(Lowtime);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        /// <summary>
        /// Returns empty text for a zero total so that days with no permission show a blank cell
        /// instead of "0:00".
        /// </summary>
        public string PerMissionTime
        {
            get
            {
                if (PMT == 0)
                    return "";

                var timeSpan = TimeSpan.FromMinutes(PMT);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string PerLeaveTime
        {
            get
            {
                if (PLT == 0)
                    return "";

                var timeSpan = TimeSpan.FromMinutes(PLT);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        public string PerOverTime
        {
            get
            {
                if (POT == 0)
                    return "";

                var timeSpan = TimeSpan.FromMinutes(POT);
                return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
            }
        }

        /// <summary>
        /// Worked out from the WorkDate string on each read; no day name is stored.
        /// </summary>
        public string DayName
        {
            get
            {
                return PersianDate.GetDayOfWeek(WorkDate);
            }
        }

        public static List<DailyWork_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<DailyWork_Tbl>("select * from DailyWork_Tbl");
        }

        public static List<DailyWork_Tbl> SelectByPersonnelID(int id)
        {
            return AccessDB.ExecuteCommand<DailyWork_Tbl>("select * from DailyWork_Tbl where PersonnelID=" + id.ToString() + ";");
        }

        /// <summary>
        /// Single quotes in the bounds are doubled so they stay inside the SQL literals, and null
        /// bounds become empty strings. BETWEEN includes both ends, and rows come back grouped by
        /// person, then in date order.
        /// </summary>
        public static List<DailyWork_Tbl> SelectByDateRange(string bd, string ed)
        {
            return AccessDB.ExecuteCommand<DailyWork_Tbl>("select * from DailyWork_Tbl WHERE WorkDate BETWEEN '" + (bd ?? "").Replace("'", "''") + "' AND '" + (ed ?? "").Replace("'", "''") + "' ORDER BY PersonnelID ASC, WorkDate ASC;");
        }

        /// <summary>
        /// Throws if pList is null. An empty list returns an empty result without running any
        /// query.
        /// </summary>
        public static List<DailyWork_Tbl> SelectByDateRangeAndPersonnel(string bd, string ed, List<Personnel_Tbl> pList)
        {
            if (pList.Count == 0)
                return new List<DailyWork_Tbl>();

            var sql = "SELECT * FROM DailyWork_Tbl WHERE WorkDate BETWEEN '" + (bd ?? "").Replace("'", "''") + "' AND '" + (ed ?? "").Replace("'", "''") + "' AND (";
            int i = 0;
            // Every ID except the last is followed by " OR ". When the loop ends, i equals Count -
            // 1, and the next line adds that last ID and closes the bracket. For IDs 3 and 7 this
            // gives "(PersonnelID=3 OR PersonnelID=7)".
            for (i = 0; i < pList.Count - 1; i++)
            {
                sql += "PersonnelID=" + pList[i].ID.ToString() + " OR ";
            }
            sql += "PersonnelID=" + pList[i].ID.ToString() + ") ORDER BY PersonnelID ASC, WorkDate ASC;";

            return AccessDB.ExecuteCommand<DailyWork_Tbl>(sql);
        }

        public static bool Insert(DailyWork_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        /// <summary>
        /// Overwrites the caller's table name, because InsertDataTable is handed only the DataTable
        /// and this name names the target table.
        /// </summary>
        public static bool Insert(DataTable tbl)
        {
            tbl.TableName = "DailyWork_Tbl";
            return AccessDB.InsertDataTable(tbl);
        }

        public static bool Update(DailyWork_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<DailyWork_Tbl>(ID);
        }

        /// <summary>
        /// Returns false when pList is empty or when building or running the statement throws; the
        /// exception is passed to ErrorHandler first. Otherwise it returns true however many rows
        /// were deleted.
        /// </summary>
        public static bool DeleteByDateRangeAndPersonnel(string bd, string ed, List<Personnel_Tbl> pList)
        {
            if (pList.Count == 0)
                return false;

            try
            {
                // The WHERE clause is built the same way as in SelectByDateRangeAndPersonnel, but
                // without ORDER BY.
                var sql = "DELETE FROM DailyWork_Tbl WHERE WorkDate BETWEEN '" + (bd ?? "").Replace("'", "''") + "' AND '" + (ed ?? "").Replace("'", "''") + "' AND (";
                int i = 0;
                for (i = 0; i < pList.Count - 1; i++)
                {
                    sql += "PersonnelID=" + pList[i].ID.ToString() + " OR ";
                }
                sql += "PersonnelID=" + pList[i].ID.ToString() + ");";
                var res = AccessDB.ExecuteCommand<DailyWork_Tbl>(sql);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, true);
                return false;
            }
            return true;
        }

        public static bool DeleteAll()
        {
            return AccessDB.DeleteAllCommand<DailyWork_Tbl>();
        }

        /// <summary>
        /// For each PersonnelID and WorkDate pair, keeps only the row with the highest ID and
        /// deletes the rest. Under SQL NULL comparison rules, rows with a NULL in either key column
        /// match no group, so they are not deleted.
        /// </summary>
        public static void DeleteRepeatedRows()
        {
            AccessDB.ExecuteCommand<Attendance_Tbl>("DELETE * FROM DailyWork_Tbl AS C1 WHERE ID <> (SELECT MAX(ID) FROM DailyWork_Tbl AS C2 WHERE C2.PersonnelID = C1.PersonnelID and C2.WorkDate = C1.WorkDate);");
        }
    }

    #endregion

    #region WorkingGroup_Tbl

    /// <summary>
    /// A working-group row with plain CRUD forwarding; none of its columns are computed or
    /// interpreted here.
    /// </summary>
    public class WorkingGroup_Tbl
    {
        public int ID { get; set; }
        public int AllowedDelay { get; set; }
        public int AllowedHurry { get; set; }
        public bool OvertimePermission { get; set; }
        public int Type { get; set; }
        public int WorkingCalendarID { get; set; }

        public static List<WorkingGroup_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<WorkingGroup_Tbl>("select * from WorkingGroup_Tbl");
        }

        public static bool Insert(WorkingGroup_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(WorkingGroup_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<WorkingGroup_Tbl>(ID);
        }
    }

    #endregion

    #region WorkCalendarDetail_Tbl

    /// <summary>
    /// One day entry of a work calendar, linking a day number to a shift type.
    /// </summary>
    public class WorkCalendarDetail_Tbl
    {
        /// <summary>
        /// Shared and never initialised here, so ShiftTypeName returns empty text until a caller
        /// assigns the list.
        /// </summary>
        public static List<ShiftType_Tbl> ShiftTypeList;

        public int ID { get; set; }
        public int WorkCalendarID { get; set; }
        public int ShiftTypeID { get; set; }
        public int DayNo { get; set; }

        public string ShiftTypeName
        {
            get
            {
                if (ShiftTypeList != null)
                {
                    var item = ShiftTypeList.Where(r => r.ID == ShiftTypeID).FirstOrDefault();
                    if (item != null)
                        return item.SName;
                }

                return "";
            }
        }

        /// <summary>
        /// The label comes from PersianDate.GetPersianDay, called with the stored day number.
        /// </summary>
        public string DayName
        {
            get
            {
                return PersianDate.GetPersianDay(DayNo);
            }
        }

        public static List<WorkCalendarDetail_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<WorkCalendarDetail_Tbl>("select * from WorkCalendarDetail_Tbl");
        }

        /// <summary>
        /// The ID is an int, so the value concatenated into the SQL can only be digits, with a
        /// minus sign if negative.
        /// </summary>
        public static List<WorkCalendarDetail_Tbl> SelectByWorkCalendarID(int id)
        {
            return AccessDB.ExecuteCommand<WorkCalendarDetail_Tbl>("select * from WorkCalendarDetail_Tbl where WorkCalendarID=" + id.ToString() + ";");
        }

        public static bool Insert(WorkCalendarDetail_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(WorkCalendarDetail_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<WorkCalendarDetail_Tbl>(ID);
        }
    }

    #endregion

    #region WorkCalendar_Tbl

    /// <summary>
    /// A named work calendar with plain CRUD forwarding and a row count.
    /// </summary>
    public class WorkCalendar_Tbl
    {
        public int ID { get; set; }
        public string CName { get; set; }

        public static List<WorkCalendar_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<WorkCalendar_Tbl>("select * from WorkCalendar_Tbl");
        }

        public static bool Insert(WorkCalendar_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(WorkCalendar_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<WorkCalendar_Tbl>(ID);
        }

        public static int GetCount()
        {
            return AccessDB.GetTableRowsCount<WorkCalendar_Tbl>();
        }
    }

    #endregion

    #region ShiftType_Tbl

    /// <summary>
    /// A shift definition whose times are stored as "HH:mm" strings and read back through the
    /// DateTime properties below.
    /// </summary>
    public class ShiftType_Tbl
    {
        public int ID { get; set; }
        public string SName { get; set; }
        public string FirstEnter { get; set; }
        public string FirstExit { get; set; }
        public string SecondEnter { get; set; }
        public string SecondExit { get; set; }
        public string BeforOvertimeBeginTime { get; set; }
        public string AfterOvertimeEndTime { get; set; }
        public int RestTime { get; set; }
        public bool IsRestTime { get; set; }
        public bool IsHoliday { get; set; }

        /// <summary>
        /// With IsRestTime set, this is the span from first entry to second exit, minus RestTime.
        /// For example, 08:00 to 16:00 with 30 minutes of rest gives 450. Otherwise it adds the two
        /// separate periods, so 08:00 to 12:00 plus 13:00 to 17:00 gives 480. An empty time counts
        /// as 00:00.
        /// </summary>
        public int TotalAbsence
        {
            get
            {
                if (IsRestTime)
                    return (int)SExit.Subtract(FEnter).TotalMinutes - RestTime;
                else return (int)FExit.Subtract(FEnter).TotalMinutes + (int)SExit.Subtract(SEnter).TotalMinutes;
            }
        }

        /// <summary>
        /// ParseExact without a date part uses the current date, so all six shift times share one
        /// day and subtracting them gives plain minute differences. Text not in "HH:mm" form throws
        /// FormatException.
        /// </summary>
        public DateTime FEnter
        {
            get
            {
                if (string.IsNullOrEmpty(FirstEnter))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(FirstEnter, "HH:mm", null);
            }
        }

        public DateTime SEnter
        {
            get
            {
                if (string.IsNullOrEmpty(SecondEnter))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(SecondEnter, "HH:mm", null);
            }
        }

        public DateTime FExit
        {
            get
            {
                if (string.IsNullOrEmpty(FirstExit))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(FirstExit, "HH:mm", null);
            }
        }

        public DateTime SExit
        {
            get
            {
                if (string.IsNullOrEmpty(SecondExit))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(SecondExit, "HH:mm", null);
            }
        }

        public DateTime BeforeTime
        {
            get
            {
                if (string.IsNullOrEmpty(BeforOvertimeBeginTime))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(BeforOvertimeBeginTime, "HH:mm", null);
            }
        }

        public DateTime AfterTime
        {
            get
            {
                if (string.IsNullOrEmpty(AfterOvertimeEndTime))
                    return DateTime.ParseExact("00:00", "HH:mm", null);

                return DateTime.ParseExact(AfterOvertimeEndTime, "HH:mm", null);
            }
        }

        public static List<ShiftType_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<ShiftType_Tbl>("select * from ShiftType_Tbl");
        }

        public static bool Insert(ShiftType_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(ShiftType_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<ShiftType_Tbl>(ID);
        }
    }

    #endregion

    #region IOInfo_Tbl

    /// <summary>
    /// One raw clock-in/clock-out pair for a person on a date.
    /// </summary>
    public class IOInfo_Tbl
    {
        public static List<Personnel_Tbl> PersonnelList = null;

        public int ID { get; set; }
        public int PersonnelID { get; set; }
        public string IODate { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public bool Aversion { get; set; }

        /// <summary>
        /// The edited flag (Aversion) wins over a missing end time; a pair with an end time and no
        /// edit gets the third label.
        /// </summary>
        public string Status
        {
            get
            {
                if (Aversion)
                    return "ویرایش";
                if (string.IsNullOrEmpty(EndTime))
                    return "ناقص";
                return "عادی";
            }
        }

        /// <summary>
        /// A negative span has a negative Hours or Minutes value and shows as "00:00". This
        /// includes a missing EndTime, where ETime is DateTime's default (year 1) and BTime is on
        /// the current date.
        /// </summary>
        public string Duration 
        { 
            get 
            {
                var timeSpan = TimeSpan.FromMinutes(this.ETime.Subtract(this.BTime).TotalMinutes);
                if(timeSpan.Hours >= 0 && timeSpan.Minutes >= 0)
                    return ((int)timeSpan.TotalHours).ToString() + ":" + timeSpan.Minutes.ToString("D2");
                return "00:00";
            } 
        }

        public DateTime Date
        {
            get
            {
                return PersianDate.ToDateTime(this.IODate);
            }
        }

        /// <summary>
        /// Empty text gives default(DateTime) instead of midnight, unlike the ShiftType_Tbl
        /// properties.
        /// </summary>
        public DateTime BTime
        {
            get
            {
                if (string.IsNullOrEmpty(BeginTime))
                    return default(DateTime);

                return DateTime.ParseExact(BeginTime, "HH:mm", null);
            }
        }

        public DateTime ETime
        {
            get
            {
                if (string.IsNullOrEmpty(EndTime))
                    return default(DateTime);

                return DateTime.ParseExact(EndTime, "HH:mm", null);

            }
        }

        public string PersonnelName
        {
            get
            {
                if (PersonnelList != null)
                {
                    var item = PersonnelList.Where(r => r.ID == PersonnelID).FirstOrDefault();
                    if (item != null)
                        return item.SearchName;
                }

                return "";
            }
        }

        public string DayName
        {
            get
            {
                return PersianDate.GetDayOfWeek(IODate);
            }
        }

        public static List<IOInfo_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<IOInfo_Tbl>("select * from IOInfo_Tbl");
        }

        public static List<IOInfo_Tbl> SelectByPersonnelID(int id)
        {
            return AccessDB.ExecuteCommand<IOInfo_Tbl>("select * from IOInfo_Tbl where PersonnelID=" + id.ToString() + ";");
        }

        /// <summary>
        /// Ordered by person, date and then BeginTime, so one person's pairs for a day come out
        /// together in order of the begin-time text.
        /// </summary>
        public static List<IOInfo_Tbl> SelectByDateRange(string bd, string ed)
        {
            return AccessDB.ExecuteCommand<IOInfo_Tbl>("select * from IOInfo_Tbl WHERE IODate BETWEEN '" + (bd ?? "").Replace("'", "''") + "' AND '" + (ed ?? "").Replace("'", "''") + "' ORDER BY PersonnelID ASC, IODate ASC, BeginTime ASC;");
        }

        public static bool Insert(IOInfo_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Insert(DataTable tbl)
        {
            tbl.TableName = "IOInfo_Tbl";
            return AccessDB.InsertDataTable(tbl);
        }

        /// <summary>
        /// Only four columns are selected, so columns left out, such as ID and Aversion, are not
        /// present in the result set for AccessDB to read.
        /// </summary>
        public static List<IOInfo_Tbl> GetDistinctRows()
        {
            return AccessDB.ExecuteCommand<IOInfo_Tbl>("SELECT DISTINCT PersonnelID, IODate, BeginTime, EndTime FROM IOInfo_Tbl;");
        }

        public static bool Update(IOInfo_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<IOInfo_Tbl>(ID);
        }

        public static bool DeleteAll()
        {
            return AccessDB.DeleteAllCommand<IOInfo_Tbl>();
        }

        /// <summary>
        /// Keeps the highest ID among rows that share person, date, begin time and end time. A row
        /// with a NULL in any of these columns matches nothing in the subquery, so it is kept.
        /// </summary>
        public static void DeleteRepeatedRows()
        {
            AccessDB.ExecuteCommand<Attendance_Tbl>("DELETE * FROM IOInfo_Tbl AS C1 WHERE ID <> (SELECT MAX(ID) FROM IOInfo_Tbl AS C2 WHERE C2.PersonnelID = C1.PersonnelID and C2.IODate = C1.IODate and C2.BeginTime = C1.BeginTime and C1.EndTime = C2.EndTime);");
        }

        /// <summary>
        /// Deletes every person's rows in the inclusive range, with quotes escaped as in
        /// SelectByDateRange.
        /// </summary>
        public static void DeleteByDateRange(string bd, string ed)
        {
            AccessDB.ExecuteCommand<IOInfo_Tbl>("DELETE FROM IOInfo_Tbl WHERE IODate BETWEEN '" + (bd ?? "").Replace("'", "''") + "' AND '" + (ed ?? "").Replace("'", "''") + "'");
        }
    }

    #endregion

    #region Permission_Tbl

    /// <summary>
    /// A leave, mission or overtime permission for one person. It covers a date range, with begin
    /// and end times stored as "HH:mm" text.
    /// </summary>
    public class Permission_Tbl
    {
        public static List<Personnel_Tbl> PersonnelList = null;

        public int ID { get; set; }
        public int PersonnelID { get; set; }
        public int Type { get; set; }
        public int LMType { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }

        /// <summary>
        /// Both times are parsed onto the current date, so 09:00 to 11:30 gives 150. If both are
        /// empty, both default and the result is 0.
        /// </summary>
        public int TimeDuration
        {
            get
            {
                return (int)ETime.Subtract(BTime).TotalMinutes;
            }
        }

        public DateTime BDate
        {
            get
            {
                return PersianDate.ToDateTime(this.BeginDate);
            }
        }

        public DateTime EDate
        {
            get
            {
                return PersianDate.ToDateTime(this.EndDate);
            }
        }

        public DateTime BTime
        {
            get
            {
                if (string.IsNullOrEmpty(BeginTime))
                    return default(DateTime);

                return DateTime.ParseExact(BeginTime, "HH:mm", null);
            }
        }

        public DateTime ETime
        {
            get
            {
                if (string.IsNullOrEmpty(EndTime))
                    return default(DateTime);

                return DateTime.ParseExact(EndTime, "HH:mm", null);

            }
        }

        /// <summary>
        /// Codes 0 to 2 each have their own label; any other value gets the same label as 0.
        /// </summary>
        public string TypeName
        {
            get
            {
                switch (Type)
                {
                    case 0: return "مرخصی";
                    case 1: return "ماموریت";
                    case 2: return "اضافه کاری";
                    default: return "مرخصی";
                }
            }
        }

        /// <summary>
        /// Codes 1 and 2 have labels; any other value gives empty text.
        /// </summary>
        public string LMTypeName
        {
            get
            {
                switch (LMType)
                {
                    case 1: return "ساعتی";
                    case 2: return "روزانه";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Returns the whole matching Personnel_Tbl, or null when the list is unset or has no
        /// matching ID.
        /// </summary>
        public Personnel_Tbl Personnel
        {
            get
            {
                if (PersonnelList != null)
                {
                    var item = PersonnelList.Where(r => r.ID == PersonnelID).FirstOrDefault();
                    if (item != null)
                        return item;
                }

                return null;
            }
        }

        public string PersonnelName
        {
            get
            {
                if (PersonnelList != null)
                {
                    var item = PersonnelList.Where(r => r.ID == PersonnelID).FirstOrDefault();
                    if (item != null)
                        return item.SearchName;
                }

                return "";
            }
        }

        public static List<Permission_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<Permission_Tbl>("select * from Permission_Tbl");
        }

        /// <summary>
        /// Reads every permission row and filters in memory after converting both bounds with
        /// PersianDate.ToDateTime. A row is kept when DateTimeUtils.Min of the two end dates minus
        /// DateTimeUtils.Max of the two begin dates is zero or more hours. If those helpers return
        /// the earlier and the later value, this is an overlap test: a query for days 10 to 20
        /// keeps a permission for days 18 to 25 (difference of 2 days), and a shared single day
        /// gives 0 and is also kept.
        /// </summary>
        public static List<Permission_Tbl> SelectByDateRange(string bd, string ed)
        {
            var BD = PersianDate.ToDateTime(bd);
            var ED = PersianDate.ToDateTime(ed);
            return SelectAll().Where(r => (DateTimeUtils.Min(ED, r.EDate).Subtract(DateTimeUtils.Max(BD, r.BDate)).TotalHours >= 0)).ToList();

        }

        public static bool Insert(Permission_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(Permission_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<Permission_Tbl>(ID);
        }
    }

    #endregion

    #region Personnel_Tbl

    /// <summary>
    /// A person record. The static PersonnelList fields of the other classes hold lists of these,
    /// and their PersonnelName properties show SearchName.
    /// </summary>
    public class Personnel_Tbl
    {
        public int ID { get; set; }
        public int PersonnelCode { get; set; }
        public string Name { get; set; }
        public string Family { get; set; }
        public string Gender { get; set; }
        public string FatherName { get; set; }
        public string NationalCode { get; set; }
        public string Birthday { get; set; }
        public string MilitaryState { get; set; }
        public string Education { get; set; }
        public string MarriageState { get; set; }
        public string MarriageDate { get; set; }
        public bool WorkingConditions { get; set; }
        public int WorkCalendarID { get; set; }

        /// <summary>
        /// Gender, MarriageState and MilitaryState are letter codes, and each property maps unknown
        /// or null codes to one of its listed labels.
        /// </summary>
        public string GenderName
        {
            get
            {
                switch (Gender)
                {
                    case "M": return "مرد";
                    case "F": return "زن";
                    default: return "مرد";
                }
            }
        }

        public string MarriageStateName
        {
            get
            {
                switch (MarriageState)
                {
                    case "S": return "مجرد";
                    case "M": return "متاهل";
                    case "D": return "مطلقه";
                    default: return "مجرد";
                }
            }
        }

        public string MilitaryStateName
        {
            get
            {
                switch (MilitaryState)
                {
                    case "T": return "مشمول";
                    case "E": return "معاف";
                    case "F": return "پایان خدمت";
                    case "N": return "غیر مشمول";
                    default: return "پایان خدمت";
                }
            }
        }

        public string WorkingConditionsState
        {
            get
            {
                if (WorkingConditions)
                    return "فعال";
                return "غیر فعال";
            }
        }

        /// <summary>
        /// A plain settable flag on the record.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// The name, family name and personnel code, separated by spaces; a null name part becomes
        /// empty text in the concatenation.
        /// </summary>
        public string SearchName
        {
            get
            {
                return this.Name + " " + this.Family + " " + this.PersonnelCode.ToString();
            }
        }

        public static List<Personnel_Tbl> SelectAll()
        {
            return AccessDB.ExecuteCommand<Personnel_Tbl>("select * from Personnel_Tbl");
        }

        public static bool Insert(Personnel_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(Personnel_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return AccessDB.DeleteCommand<Personnel_Tbl>(ID);
        }

        public static int GetCount()
        {
            return AccessDB.GetTableRowsCount<Personnel_Tbl>();
        }

    }

    #endregion
}
