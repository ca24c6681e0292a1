/*
 * Keeps the application's settings in an ODBC data-source entry under HKEY_LOCAL_MACHINE and
 * copies them between the registry and the static fields of cls_PublicClass. GetOdbc is the entry
 * point. It stores the requested name in cls_PublicClass.OdbcName, then searches the native and
 * Wow6432Node registry views for the entry. It loads each value, falling back to a default when
 * the value is absent or cannot be parsed. When no entry is found, it resets the shared fields to
 * defaults and passes them to CreateOdbc, which writes them as a new data source; RemoveOdbc and
 * ExistsOdbc delete or test an entry by name.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Data;
using System.Security.Authentication.ExtendedProtection;

namespace PrileTro
{
    public static class cls_OdbcManager
    {

        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE; the trailing backslash lets a data-source name be
        /// appended directly.
        /// </summary>
        private const string ODBC_INI_REG_PATH = "SOFTWARE\\ODBC\\ODBC.INI\\";
        /// <summary>
        /// Per-driver keys live here, each with a "Driver" value holding the driver's file path,
        /// which CreateOdbc copies into the new entry.
        /// </summary>
        private const string ODBCINST_INI_REG_PATH = "SOFTWARE\\ODBC\\ODBCINST.INI\\";

        /// <summary>
        /// Adds dsnName to the data-source list and writes every setting as a value under the
        /// entry's own key, returning true on success; any exception is logged, shown to the user
        /// and turned into false. SetValue stores bools as strings ("True"/"False") and ints as
        /// DWORDs, which is why GetOdbc reads everything back through ToString and TryParse.
        /// CreateSubKey also opens keys that already exist, so calling this for an existing name
        /// overwrites its values.
        /// </summary>
        public static bool CreateOdbc(string dsnName, string description, string driverName, string AddressWebService, string MonitoringPort,
                                      string IPServerPushZK, string PortServerPushZK, bool OpenRelay, bool autoSendSms, bool IsBackUp, string BackUpPath,
                                      int CountRemainingBackUp, int DayCountLockIOINFO, int MonthCountActionLog,int PartBackUp)
        {
            try
            {
                // Only the exact word "Access" is mapped to a full driver name; any other value
                // must already be a driver key name, such as "SQL Server", which is what GetOdbc
                // passes.
                if (driverName == "Access")
                {
                    driverName = "Microsoft Access Driver (*.mdb)";
                }

                // CreateSubKey opens the driver key, creating it if absent, so its Driver value
                // can be copied below.
                RegistryKey driverRegKey = Registry.LocalMachine.CreateSubKey(ODBCINST_INI_REG_PATH + driverName);
                if (driverRegKey == null)
                {
                    throw new Exception(string.Format("ODBC Registry key for driver '{0}' does not exist", driverName));
                }

                string driverPath = driverRegKey.GetValue("Driver").ToString();

                //Register the DSN

                RegistryKey rk = Registry.LocalMachine.CreateSubKey(ODBC_INI_REG_PATH + "ODBC Data Sources");
                if (rk == null)
                {
                    throw new Exception("ODBC Registry key for datasources does not exist");
                }
                // The value name is the data source and its data is the driver's name, which is
                // how the data-source list pairs the two.
                rk.SetValue(dsnName, driverName);

                //Add the values to the DSN
                RegistryKey dsnRegKey = Registry.LocalMachine.CreateSubKey(ODBC_INI_REG_PATH + dsnName);
                if (dsnRegKey == null)
                {
                    throw new Exception("ODBC Registry key for DSN was not created");
                }
                // Application value read back by GetOdbc into cls_PublicClass.DriverName; the
                // "Driver" value below holds the driver's file path instead.
                dsnRegKey.SetValue("driverName", driverName);
                dsnRegKey.SetValue("Description", description);
                dsnRegKey.SetValue("Driver", driverPath);
                // Records the Windows account of the process that wrote the entry.
                dsnRegKey.SetValue("LastUser", System.Environment.UserName);
                // Bools are written as the strings "True"/"False"; bool.TryParse in GetOdbc
                // accepts exactly these.
                dsnRegKey.SetValue("OpenRelay", OpenRelay);
                dsnRegKey.SetValue("autoSendSms", autoSendSms);
                dsnRegKey.SetValue("AddressWebService", AddressWebService);
                dsnRegKey.SetValue("MonitoringPort", MonitoringPort);
                dsnRegKey.SetValue("IPServerPushZK", IPServerPushZK);
                dsnRegKey.SetValue("PortServerPushZK", PortServerPushZK);
                dsnRegKey.SetValue("IsBackUp", IsBackUp);
                dsnRegKey.SetValue("BackUpPath", BackUpPath);
                // Int settings are written as DWORD values; GetOdbc turns them back into text and
                // parses them.
                dsnRegKey.SetValue("CountRemainingBackUp", CountRemainingBackUp);
                dsnRegKey.SetValue("DayCountLockIOINFO", DayCountLockIOINFO);
                dsnRegKey.SetValue("MonthCountActionLog", MonthCountActionLog);
                dsnRegKey.SetValue("PartBackUp", PartBackUp);

                return true;

            }
            catch (System.Exception e)
            {

                // Logs the full exception text, stack trace included, to the error log.
                cls_WriteToFile.WriteToFileError("Error in Function CreateOdbc =>" + Environment.NewLine + e.ToString(), cls_PublicClass.LogPath_Error);

                // A message containing "Access", such as the denial raised when writing
                // HKEY_LOCAL_MACHINE without rights, gets a "no permission for this action"
                // warning; any other failure asks the user to check the log. The match is
                // case-sensitive.
                if (e.Message.Contains("Access"))
                {
                    MessageBox.Show(@"شما مجوز دسترسی به این فعالیت را ندارید", @"اخطار",
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(@"خطا رخ داده است، لطفا فایل لاگ بررسی شود", @"اخطار",
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // GetOdbc only logs when this returns true, so false leaves the in-memory defaults
                // in place for the run.
                return false;
            }
        }

        /// <summary>
        /// Returns nothing; callers read the loaded settings from the cls_PublicClass fields
        /// afterwards.
        /// </summary>
        public static void GetOdbc(string _odbcName)
        {

            // Becomes true only when a key was found and all values were read without an
            // exception; it decides whether the default block runs.
            bool IsDallaTec = false;

            // Set first because logging, every lookup and the defaults all read
            // cls_PublicClass.OdbcName.
            cls_PublicClass.OdbcName = _odbcName;

            // The name "ZenlazaWeb" logs to FolderName_LogWeb through WriteToFileBySerial, and
            // every other name logs to the general log; the same split repeats below.
            if (cls_PublicClass.OdbcName == "ZenlazaWeb")
            {
                cls_WriteToFile.WriteToFileBySerial("Function GetOdbc=> Odbc Name: " + cls_PublicClass.OdbcName, cls_PublicClass.FolderName_LogWeb);
            }
            else
            {
                cls_WriteToFile.WriteToFile("Function GetOdbc=> Odbc Name: " + cls_PublicClass.OdbcName);
            }

            Microsoft.Win32.RegistryKey registry = null;
            try
            {
                // Each OpenSubKey returns null for a missing key, so the next call in the chain
                // throws; the empty catch leaves registry null and lets the search move on to the
                // next location.
                try
                {
                    registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")
                                                                .OpenSubKey("ODBC")
                                                                .OpenSubKey("ODBC.INI")
                                                                .OpenSubKey(cls_PublicClass.OdbcName);
                }
                catch
                {
                }

                // Wow6432Node holds the keys seen by 32-bit processes on 64-bit Windows, so
                // entries written by a 32-bit process are found here.
                if (registry == null)
                {
                    try
                    {
                        registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")
                                                                .OpenSubKey("Wow6432Node")
                                                                .OpenSubKey("ODBC")
                                                                .OpenSubKey("ODBC.INI")
                                                                .OpenSubKey(cls_PublicClass.OdbcName);
                    }
                    catch
                    {
                    }
                }



                // Only for "BelroroAccess", a key named "belroro" is tried in both views; its
                // values are loaded, while OdbcName stays "BelroroAccess".
                if (cls_PublicClass.OdbcName == "BelroroAccess" && registry == null)
                {
                    try
                    {
                        registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")
                                                                    .OpenSubKey("ODBC")
                                                                    .OpenSubKey("ODBC.INI")
                                                                    .OpenSubKey("belroro");
                    }
                    catch
                    {
                    }

                    if (registry == null)
                    {
                        try
                        {
                            registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")
                                                                        .OpenSubKey("Wow6432Node")
                                                                        .OpenSubKey("ODBC")
                                                                        .OpenSubKey("ODBC.INI")
                                                                        .OpenSubKey("belroro");
                        }
                        catch
                        {
                        }
                    }

                }

                if (registry != null)
                {

                    // Every read uses ?. and ??, so an absent value gives its fallback instead of
                    // throwing; for example, a missing MonitoringPort gives "0".
                    cls_PublicClass.DriverName = registry.GetValue("driverName")?.ToString() ?? "";
                    cls_PublicClass.AddressWebService = registry.GetValue("AddressWebService")?.ToString() ?? "";
                    cls_PublicClass.MonitoringPort = registry.GetValue("MonitoringPort")?.ToString() ?? "0";
                    // TryParse sets the field to false (or 0 for ints) whenever parsing fails, so
                    // a missing or malformed value never keeps the field's previous content.
                    bool.TryParse(registry.GetValue("OpenRelay")?.ToString() ?? "", out cls_PublicClass.OpenRelay);
                    bool.TryParse(registry.GetValue("autoSendSms")?.ToString() ?? "", out cls_PublicClass.autoSendSms);

                    // "8081" is used only when the value is absent; the default block below writes
                    // "", so an entry it creates reads back as "".
                    cls_PublicClass.IPServerPushZK = registry.GetValue("IPServerPushZK")?.ToString() ?? "8081";
                    int.TryParse(registry.GetValue("PortServerPushZK")?.ToString() ?? "", out cls_PublicClass.PortServerPushZK);
                    int.TryParse(registry.GetValue("DayCountLockIOINFO")?.ToString() ?? "", out cls_PublicClass.DayCountLockIOINFO);
                    int.TryParse(registry.GetValue("MonthCountActionLog")?.ToString() ?? "", out cls_PublicClass.MonthCountActionLog);
                    int.TryParse(registry.GetValue("PartBackUp")?.ToString() ?? "", out cls_PublicClass.PartBackUp);

                    // The presence of IsBackUp alone decides the branch: when it is missing,
                    // BackUpPath and CountRemainingBackUp are ignored even if present, and backup
                    // defaults are used.
                    if (registry.GetValue("IsBackUp") != null)
                    {
                        bool.TryParse(registry.GetValue("IsBackUp")?.ToString() ?? "", out cls_PublicClass.IsBackUp);
                        cls_PublicClass.BackUpPath = registry.GetValue("BackUpPath")?.ToString() ?? "";
                        int.TryParse(registry.GetValue("CountRemainingBackUp")?.ToString() ?? "", out cls_PublicClass.CountRemainingBackUp);
                    }
                    else
                    {
                        cls_PublicClass.IsBackUp = true;
                        cls_PublicClass.CountRemainingBackUp = 0;

                        // With base directory C:\App\, this gives C:\App\Database Backups\;
                        // BelroroAccess uses C:\App\Service\Service_Public\BackUp_DataBase\
                        // instead.
                        cls_PublicClass.BackUpPath = AppDomain.CurrentDomain.BaseDirectory + "Database Backups\\";
                        if (cls_PublicClass.OdbcName == "BelroroAccess")
                        {
                            cls_PublicClass.BackUpPath = AppDomain.CurrentDomain.BaseDirectory + @"Service\Service_Public\BackUp_DataBase\";
                        }
                    }



                    registry.Close();

                    IsDallaTec = true;
                }
                else
                {
                    // No key was found in any of the locations tried.
                    if (cls_PublicClass.OdbcName == "ZenlazaWeb")
                    {
                        cls_WriteToFile.WriteToFileBySerial("Function GetOdbc=> Odbc Name: " + cls_PublicClass.OdbcName + " is Null", cls_PublicClass.FolderName_LogWeb);
                    }
                    else
                    {
                        cls_WriteToFile.WriteToFile("Function GetOdbc=> Odbc Name: " + cls_PublicClass.OdbcName + " is Null");
                    }
                    IsDallaTec = false;
                }
            }
            catch (System.Exception ex)
            {

                // Only the message is logged here. Fields set before the failure are overwritten
                // by the default block that follows.
                cls_WriteToFile.WriteToFileError("Error in Function GetOdbc =>" + Environment.NewLine + ex.Message, cls_PublicClass.LogPath_Error);

                IsDallaTec = false;
            }



            // These defaults fill every shared setting and are also the exact values handed to
            // CreateOdbc, so memory and the new entry match.
            if (IsDallaTec == false)
            {
                // CreateOdbc reads this driver's file path from ODBCINST.INI.
                cls_PublicClass.DriverName = "SQL Server";
                cls_PublicClass.AddressWebService = "";
                cls_PublicClass.MonitoringPort = "0";
                cls_PublicClass.IPServerPushZK = "";
                cls_PublicClass.PortServerPushZK = 0;
                cls_PublicClass.OpenRelay = false;
                cls_PublicClass.autoSendSms = false;

                cls_PublicClass.IsBackUp = true;
                if (cls_PublicClass.OdbcName == "BelroroAccess")
                {
                    cls_PublicClass.BackUpPath = AppDomain.CurrentDomain.BaseDirectory + @"Service\Service_Public\BackUp_DataBase\";
                }
                else
                {
                    cls_PublicClass.BackUpPath = AppDomain.CurrentDomain.BaseDirectory + "Database Backups\\";
                }
                cls_PublicClass.CountRemainingBackUp = 0;

                cls_PublicClass.DayCountLockIOINFO = 0;
                cls_PublicClass.MonthCountActionLog = 0;

                cls_PublicClass.PartBackUp = 0;

                // The description is the name plus " For DallaTec", and PortServerPushZK is passed
                // as text because CreateOdbc stores it as a string. On false, CreateOdbc has
                // already logged and shown its message.
                if (CreateOdbc(cls_PublicClass.OdbcName
                               , cls_PublicClass.OdbcName + " For DallaTec"
                               , cls_PublicClass.DriverName
                               , cls_PublicClass.AddressWebService
                               , cls_PublicClass.MonitoringPort
                               , cls_PublicClass.IPServerPushZK
                               , cls_PublicClass.PortServerPushZK.ToString()
                               , cls_PublicClass.OpenRelay
                               , cls_PublicClass.autoSendSms
                               , cls_PublicClass.IsBackUp
                               , cls_PublicClass.BackUpPath
                               , cls_PublicClass.CountRemainingBackUp
                               , cls_PublicClass.DayCountLockIOINFO
                               , cls_PublicClass.MonthCountActionLog,
                               cls_PublicClass.PartBackUp))
                {

                    if (cls_PublicClass.OdbcName == "ZenlazaWeb")
                    {
                        cls_WriteToFile.WriteToFileBySerial("Function GetOdbc=> Create Automatic Odbc Name: " + cls_PublicClass.OdbcName, cls_PublicClass.FolderName_LogWeb);
                    }
                    else
                    {
                        cls_WriteToFile.WriteToFile("Function GetOdbc=> Create Automatic Odbc Name: " + cls_PublicClass.OdbcName);
                    }

                }
            }
        }

        /// <summary>
        /// Deletes the entry's key tree first, then its line in the data-source list, and returns
        /// true only when both succeed.
        /// </summary>
        public static bool RemoveOdbc(string dsnName)
        {
            try
            {

                // DeleteSubKeyTree throws when the key does not exist, so in that case the list
                // entry below is left in place and the method returns false.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(ODBC_INI_REG_PATH + dsnName);

                RegistryKey rk = Registry.LocalMachine.CreateSubKey(ODBC_INI_REG_PATH + "ODBC Data Sources");

                if (rk == null)
                {
                    throw new Exception("ODBC Registry key for datasources does not exist");
                }
                // DeleteValue without a throw flag throws when the name is not listed, which also
                // ends in false.
                rk.DeleteValue(dsnName);

                return true;

            }
            catch (System.Exception e)
            {

                cls_WriteToFile.WriteToFileError("Error in Function RemoveOdbc =>" + Environment.NewLine + e.ToString(), cls_PublicClass.LogPath_Error);

                // Same message routing as in CreateOdbc.
                if (e.Message.Contains("Access"))
                {
                    MessageBox.Show(@"شما مجوز دسترسی به این فعالیت را ندارید", @"اخطار",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(@"خطا رخ داده است، لطفا فایل لاگ بررسی شود", @"اخطار",
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Looks only under SOFTWARE\ODBC\ODBC.INI in the process's registry view; unlike GetOdbc,
        /// it does not try Wow6432Node or the "belroro" name.
        /// </summary>
        public static bool ExistsOdbc(string OdbcName)
        {

            //LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\" + odbcName

            RegistryKey RegMachine
                        = Registry.LocalMachine.OpenSubKey("SOFTWARE")
                                               .OpenSubKey("ODBC")
                                               .OpenSubKey("ODBC.INI")
                                               .OpenSubKey(OdbcName);
            // Only the key's existence is tested; none of its values are read.
            if (RegMachine == null)
            {
                return false;
            }
            else
            {
                return true;
            }

        }


    }
}
