/*
 * The program's data layer: an Access database file beside the program, opened through OleDb with
 * a password. Each model class is a table of the same name; its settable properties that are also
 * columns of the table are read and written by name, and ID is the table's autonumber.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelroroUtils
{
    public static class AccessDB
    {
        private static string ConnectionString = "";
        private static string DatabasePath = "";

        /// <summary>The program's folder, without a trailing backslash.</summary>
        public static string CurrentPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }

        /// <summary>
        /// Points every later call at the data file: with inCurrentPath the name is taken from the
        /// program's folder, otherwise it is a full path.
        /// </summary>
        public static void SetConnectionString(string password, string databaseName, bool inCurrentPath)
        {
            DatabasePath = inCurrentPath ? CurrentPath + @"\" + databaseName : databaseName;
            ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + DatabasePath + ";Jet OLEDB:Database Password=" + password + ";";
        }

        /// <summary>
        /// Runs the SQL and maps each row's columns to T's settable properties of the same name;
        /// a statement that returns no rows (DELETE, UPDATE) gives an empty list. Errors are thrown.
        /// </summary>
        public static List<T> ExecuteCommand<T>(string sql) where T : new()
        {
            List<T> list = new List<T>();
            using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
            using (OleDbCommand cmd = new OleDbCommand(sql, cnn))
            {
                cnn.Open();
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                        return list;
                    PropertyInfo[] props = new PropertyInfo[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo p = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        props[i] = (p != null && p.CanWrite) ? p : null;
                    }
                    while (reader.Read())
                    {
                        T item = new T();
                        for (int i = 0; i < props.Length; i++)
                        {
                            if (props[i] == null || reader.IsDBNull(i))
                                continue;
                            Type type = Nullable.GetUnderlyingType(props[i].PropertyType) ?? props[i].PropertyType;
                            props[i].SetValue(item, Convert.ChangeType(reader.GetValue(i), type));
                        }
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        /// <summary>Adds the object as a new row; ID is left to the autonumber.</summary>
        public static bool InsertCommand<T>(T obj)
        {
            try
            {
                using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
                {
                    cnn.Open();
                    string table = typeof(T).Name;
                    List<PropertyInfo> props = ColumnProperties(typeof(T), GetColumns(cnn, table)).Where(p => !IsID(p.Name)).ToList();
                    using (OleDbCommand cmd = new OleDbCommand(InsertSql(table, props.Select(p => p.Name)), cnn))
                    {
                        foreach (PropertyInfo p in props)
                            cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(obj) ?? DBNull.Value);
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        /// <summary>Writes every column of the row whose ID is the object's ID.</summary>
        public static bool UpdateCommand<T>(T obj)
        {
            try
            {
                using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
                {
                    cnn.Open();
                    string table = typeof(T).Name;
                    List<PropertyInfo> props = ColumnProperties(typeof(T), GetColumns(cnn, table)).Where(p => !IsID(p.Name)).ToList();
                    PropertyInfo id = typeof(T).GetProperty("ID");
                    string sql = "UPDATE [" + table + "] SET " + string.Join(", ", props.Select(p => "[" + p.Name + "]=?")) + " WHERE [ID]=?";
                    using (OleDbCommand cmd = new OleDbCommand(sql, cnn))
                    {
                        foreach (PropertyInfo p in props)
                            cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(obj) ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@ID", id.GetValue(obj));
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        public static bool DeleteCommand<T>(int id)
        {
            try
            {
                using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
                using (OleDbCommand cmd = new OleDbCommand("DELETE FROM [" + typeof(T).Name + "] WHERE [ID]=?", cnn))
                {
                    cmd.Parameters.AddWithValue("@ID", id);
                    cnn.Open();
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        public static bool DeleteAllCommand<T>()
        {
            try
            {
                using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
                using (OleDbCommand cmd = new OleDbCommand("DELETE FROM [" + typeof(T).Name + "]", cnn))
                {
                    cnn.Open();
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        public static int GetTableRowsCount<T>()
        {
            using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
            using (OleDbCommand cmd = new OleDbCommand("SELECT COUNT(*) FROM [" + typeof(T).Name + "]", cnn))
            {
                cnn.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Adds every row of the table to the database table named by its TableName, in one
        /// transaction; only columns that both have are written, and ID is left to the autonumber.
        /// </summary>
        public static bool InsertDataTable(DataTable tbl)
        {
            try
            {
                using (OleDbConnection cnn = new OleDbConnection(ConnectionString))
                {
                    cnn.Open();
                    List<string> dbColumns = GetColumns(cnn, tbl.TableName);
                    List<DataColumn> columns = tbl.Columns.Cast<DataColumn>()
                        .Where(c => !IsID(c.ColumnName) && dbColumns.Contains(c.ColumnName, StringComparer.OrdinalIgnoreCase)).ToList();
                    using (OleDbTransaction tran = cnn.BeginTransaction())
                    using (OleDbCommand cmd = new OleDbCommand(InsertSql(tbl.TableName, columns.Select(c => c.ColumnName)), cnn, tran))
                    {
                        foreach (DataRow row in tbl.Rows)
                        {
                            cmd.Parameters.Clear();
                            foreach (DataColumn c in columns)
                                cmd.Parameters.AddWithValue("@" + c.ColumnName, row[c] ?? DBNull.Value);
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        /// <summary>Copies the data file to the given path, making its folder when missing.</summary>
        public static bool CreateDatabaseBackup(string path)
        {
            try
            {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                OleDbConnection.ReleaseObjectPool();
                File.Copy(DatabasePath, path, true);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        /// <summary>Puts the backup file at the given path in place of the data file.</summary>
        public static bool DatabaseRestore(string path)
        {
            try
            {
                OleDbConnection.ReleaseObjectPool();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                File.Copy(path, DatabasePath, true);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return false;
            }
        }

        private static bool IsID(string name)
        {
            return string.Equals(name, "ID", StringComparison.OrdinalIgnoreCase);
        }

        private static string InsertSql(string table, IEnumerable<string> columns)
        {
            List<string> names = columns.ToList();
            return "INSERT INTO [" + table + "] (" + string.Join(", ", names.Select(n => "[" + n + "]")) + ") VALUES (" + string.Join(", ", names.Select(n => "?")) + ")";
        }

        /// <summary>The table's column names, read from an empty result.</summary>
        private static List<string> GetColumns(OleDbConnection cnn, string table)
        {
            using (OleDbCommand cmd = new OleDbCommand("SELECT * FROM [" + table + "] WHERE 1=0", cnn))
            using (OleDbDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
            {
                List<string> names = new List<string>();
                for (int i = 0; i < reader.FieldCount; i++)
                    names.Add(reader.GetName(i));
                return names;
            }
        }

        /// <summary>
        /// The settable public properties that are columns of the table; properties that are no
        /// columns and public fields are left out.
        /// </summary>
        private static IEnumerable<PropertyInfo> ColumnProperties(Type type, List<string> columns)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && columns.Contains(p.Name, StringComparer.OrdinalIgnoreCase));
        }
    }
}
