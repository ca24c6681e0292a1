/*
 * Checks how cls_OdbcManager keeps ODBC data-source entries in the registry and loads them into
 * cls_PublicClass' static fields. It covers creating an entry with defaults, reading back stored
 * values, default and zero values for missing or bad ones, and the fallback of BelroroAccess to
 * the belroro entry. Each test uses a new DSN name and deletes the keys it made.
 */
using System;
using System.IO;
using Microsoft.Win32;
using PrileTro;
using Xunit;

namespace Tests.PrileTro
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another, so these tests and
    /// UpdatorTests, which also change cls_PublicClass' static fields, cannot interleave.
    /// </summary>
    [Collection("cls_PublicClass")]
    public class OdbcManagerTests
    {
        /// <summary>
        /// The GUID suffix keeps each test's entry apart from other runs and from real entries.
        /// </summary>
        private static string NewDsn() => "TestDsn_" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Runs once before the first test of the class, so the driver key already exists when
        /// CreateOdbc looks up the driver's path.
        /// </summary>
        static OdbcManagerTests()
        {
            // A machine with the SQL Server ODBC driver installed has this key; CreateOdbc copies its path.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\SQL Server"))
                key.SetValue("Driver", @"C:\Windows\system32\SQLSRV32.dll");
        }

        [Fact]
        public void GetOdbc_creates_a_missing_entry_with_the_defaults_then_it_exists_and_is_removed()
        {
            string dsn = NewDsn();
            // Afterwards DriverName is "SQL Server", backups are on, and the backup path is
            // "Database Backups" under the base directory.
            cls_OdbcManager.GetOdbc(dsn);

            Assert.True(cls_OdbcManager.ExistsOdbc(dsn));
            Assert.Equal("SQL Server", cls_PublicClass.DriverName);
            Assert.True(cls_PublicClass.IsBackUp);
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "Database Backups\\", cls_PublicClass.BackUpPath);
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + dsn))
            {
                // The driver path is the one the static constructor put under ODBCINST.INI. The
                // description is the DSN name followed by a fixed suffix.
                Assert.Equal(@"C:\Windows\system32\SQLSRV32.dll", key.GetValue("Driver"));
                Assert.Equal(dsn + " For DallaTec", key.GetValue("Description"));
            }
            // The entry is also listed under ODBC Data Sources, with its driver name as the value.
            using (var list = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
                Assert.Equal("SQL Server", list.GetValue(dsn));

            Assert.True(cls_OdbcManager.RemoveOdbc(dsn));
            Assert.False(cls_OdbcManager.ExistsOdbc(dsn));
        }

        [Fact]
        public void GetOdbc_reads_the_stored_settings_back()
        {
            string dsn = NewDsn();
            // The asserts below read 3, 7, 2 and 5 back as CountRemainingBackUp,
            // DayCountLockIOINFO, MonthCountActionLog and PartBackUp, and the port given as "8081"
            // comes back as the int PortServerPushZK.
            Assert.True(cls_OdbcManager.CreateOdbc(dsn, "d", "SQL Server", "http://127.0.0.1/ws", "9000", "127.0.0.1", "8081",
                true, true, true, "/tmp/backups/", 3, 7, 2, 5));

            cls_OdbcManager.GetOdbc(dsn);

            Assert.Equal("http://127.0.0.1/ws", cls_PublicClass.AddressWebService);
            Assert.Equal("9000", cls_PublicClass.MonitoringPort);
            Assert.Equal(8081, cls_PublicClass.PortServerPushZK);
            Assert.True(cls_PublicClass.OpenRelay && cls_PublicClass.autoSendSms && cls_PublicClass.IsBackUp);
            Assert.Equal("/tmp/backups/", cls_PublicClass.BackUpPath);
            Assert.Equal(3, cls_PublicClass.CountRemainingBackUp);
            Assert.Equal(7, cls_PublicClass.DayCountLockIOINFO);
            Assert.Equal(2, cls_PublicClass.MonthCountActionLog);
            Assert.Equal(5, cls_PublicClass.PartBackUp);
            cls_OdbcManager.RemoveOdbc(dsn);
        }

        [Fact]
        public void GetOdbc_without_IsBackUp_takes_the_backup_defaults_and_bad_numbers_read_as_zero()
        {
            string dsn = NewDsn();
            // A bare key with no IsBackUp value, a BackUpPath and count that should be overridden,
            // and a PartBackUp that is not a number.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + dsn))
            {
                key.SetValue("BackUpPath", "/ignored/");
                key.SetValue("CountRemainingBackUp", 9);
                key.SetValue("PartBackUp", "x");
            }

            cls_OdbcManager.GetOdbc(dsn);

            Assert.True(cls_PublicClass.IsBackUp);
            // Written as 9 yet read as 0: without IsBackUp the stored backup settings give way to
            // defaults. The path likewise ignores "/ignored/".
            Assert.Equal(0, cls_PublicClass.CountRemainingBackUp);
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "Database Backups\\", cls_PublicClass.BackUpPath);
            Assert.Equal(0, cls_PublicClass.PartBackUp);
            // MonitoringPort was never written and comes back as the text "0".
            Assert.Equal("0", cls_PublicClass.MonitoringPort);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ODBC\ODBC.INI\" + dsn);
        }

        [Fact]
        public void GetOdbc_for_BelroroAccess_falls_back_to_the_belroro_entry()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\belroro"))
                key.SetValue("AddressWebService", "from-belroro");
            try
            {
                // Removes any BelroroAccess entry left on the machine, so the load has to fall
                // back to belroro.
                if (cls_OdbcManager.ExistsOdbc("BelroroAccess"))
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ODBC\ODBC.INI\BelroroAccess");

                cls_OdbcManager.GetOdbc("BelroroAccess");

                Assert.Equal("from-belroro", cls_PublicClass.AddressWebService);
                // On this fallback the backup path is the service's folder rather than "Database
                // Backups", and OdbcName keeps the name asked for.
                Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + @"Service\Service_Public\BackUp_DataBase\", cls_PublicClass.BackUpPath);
                Assert.Equal("BelroroAccess", cls_PublicClass.OdbcName);
            }
            finally
            {
                // Deleted in finally, so a failing assertion does not leave the belroro key to
                // sway later runs.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ODBC\ODBC.INI\belroro");
            }
        }
    }
}
