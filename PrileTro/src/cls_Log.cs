/*
 * Holds one attendance record. GetFilteredLog fills only the nullable user ID, the formatted
 * dateTime text and the in/out mode.
 */
using PrileTro;

namespace PrileTro
{
    public class Cls_Log
    {
        public long AttendanceId { get; set; }
        public int ForeignAttendanceId { get; set; }
        public int? Att_UserID { get; set; }
        public string Att_Time { get; set; }
        public int Att_Day { get; set; }
        public int Att_Month { get; set; }
        public int Att_Year { get; set; }
        public int Att_InOutMode { get; set; }
        public bool SendToUrl { get; set; }
        public string dateTime { get; set; }
    }

}
