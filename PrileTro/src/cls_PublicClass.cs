/*
 * The library's shared settings. cls_OdbcManager fills the ODBC fields (they are fields because
 * they are passed as out arguments); the log paths are where cls_WriteToFile writes.
 */
using System;
using System.IO;

namespace PrileTro
{
    public static partial class cls_PublicClass
    {
        public static string LogPath_Error = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Error");
        public static string FolderName_LogWeb = "LogWeb";

        public static string OdbcName;
        public static string DriverName;
        public static string AddressWebService;
        public static string MonitoringPort;
        public static string IPServerPushZK;
        public static int PortServerPushZK;
        public static bool OpenRelay;
        public static bool autoSendSms;
        public static bool IsBackUp;
        public static string BackUpPath;
        public static int CountRemainingBackUp;
        public static int DayCountLockIOINFO;
        public static int MonthCountActionLog;
        public static int PartBackUp;
    }
}
