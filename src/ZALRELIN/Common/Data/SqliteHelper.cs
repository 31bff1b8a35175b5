using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using ZALRELIN.Device;

namespace ZALRELIN.Common.Data
{
    /// <summary>
    /// One SQLite file behind one connection. The connection opens on the first statement, so a
    /// path that does not exist yet is not created by constructing the helper. Rows are mapped to
    /// records by column name: each column fills the public field (or, without one, the writable
    /// property) of the same name, letter case ignored; other columns are skipped and NULL leaves
    /// the member as it was.
    /// </summary>
    public class SqliteHelper : IDisposable
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        readonly string dbPath;
        readonly SQLiteConnection connection;

        public SqliteHelper(string dbPath)
            : this(dbPath, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified)
        {
        }

        public SqliteHelper(string dbPath, SQLiteJournalModeEnum journalMode)
            : this(dbPath, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified, journalMode, SQLiteConnectionFlags.Default)
        {
        }

        public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind)
            : this(dbPath, dateFormat, dateKind, SQLiteJournalModeEnum.Default, SQLiteConnectionFlags.Default)
        {
        }

        public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind,
            SQLiteJournalModeEnum journalMode, SQLiteConnectionFlags flags)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = dbPath;
            builder.DateTimeFormat = dateFormat;
            builder.DateTimeKind = dateKind;
            builder.JournalMode = journalMode;
            builder.Flags = flags;
            this.dbPath = dbPath;
            this.connection = new SQLiteConnection(builder.ToString());
        }

        public SqliteHelper(SQLiteConnection connection)
        {
            this.connection = connection;
            this.dbPath = new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource;
        }

        public SQLiteConnection Connection
        {
            get { return connection; }
        }

        public bool DataBaseExists
        {
            get { return File.Exists(dbPath); }
        }

        public void Open()
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        public void Close()
        {
            connection.Close();
        }

        /// <summary>
        /// Closes the connection so the file can be deleted or replaced; the next statement opens
        /// it again.
        /// </summary>
        public void DisConnect()
        {
            Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        public bool TableExists(string tableName)
        {
            return ExecuteIntScalar("select count(*) from sqlite_master where type = 'table' and name = @name",
                new SQLiteParameter("@name", tableName)) > 0;
        }

        public long GetLastInsertRowId()
        {
            return connection.LastInsertRowId;
        }

        SQLiteCommand CreateCommand(string sql, SQLiteParameter[] parameters)
        {
            Open();
            SQLiteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            return command;
        }

        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the statements one by one with the same parameters. A statement that fails is
        /// logged and skipped, so lists written for several schema versions run on any of them.
        /// Returns the rows changed by all statements together.
        /// </summary>
        public int ExecuteNonQuery(string[] sqls, params SQLiteParameter[] parameters)
        {
            int rows = 0;
            foreach (string sql in sqls)
            {
                try
                {
                    rows += ExecuteNonQuery(sql, parameters);
                }
                catch (SQLiteException ex)
                {
                    Loger.WriteLine("ExecuteNonQuery failed: " + sql, ex);
                }
            }
            return rows;
        }

        public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// 0 when the query gives no row, NULL or a value that is not a whole number.
        /// </summary>
        public int ExecuteIntScalar(string sql, params SQLiteParameter[] parameters)
        {
            int result;
            string value = ExecuteStringScalar(sql, parameters);
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// null when the query gives no row or NULL.
        /// </summary>
        public string ExecuteStringScalar(string sql, params SQLiteParameter[] parameters)
        {
            object value = ExecuteScalar(sql, parameters);
            return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first column of every row, as text.
        /// </summary>
        public List<string> ExecuteStringList(string sql, params SQLiteParameter[] parameters)
        {
            List<string> list = new List<string>();
            using (SQLiteDataReader reader = ExecuteReader(sql, parameters))
            {
                while (reader.Read())
                {
                    list.Add(reader.GetString(0, null));
                }
            }
            return list;
        }

        /// <summary>
        /// The caller disposes the reader.
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteReader();
            }
        }

        /// <summary>
        /// A failing query is logged and gives null instead of a table.
        /// </summary>
        public DataTable ExecuteDataTable(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                using (SQLiteDataReader reader = ExecuteReader(sql, parameters))
                {
                    DataTable table = new DataTable();
                    table.Load(reader);
                    return table;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ExecuteDataTable failed: " + sql, ex);
                return null;
            }
        }

        /// <summary>
        /// Every row as a new T. The field list of T is looked up once and kept.
        /// </summary>
        public List<T> ExecuteDataList<T>(string sql, params SQLiteParameter[] parameters) where T : new()
        {
            return ReadRows<T>(sql, parameters, GetFields(typeof(T), true), int.MaxValue);
        }

        /// <summary>
        /// Like ExecuteDataList, but the field list of T is looked up again and not kept.
        /// </summary>
        public List<T> ExecuteDataListWithNoCache<T>(string sql, params SQLiteParameter[] parameters) where T : new()
        {
            return ReadRows<T>(sql, parameters, GetFields(typeof(T), false), int.MaxValue);
        }

        public IList<T> ExecuteDataReader<T>(string sql, params SQLiteParameter[] parameters) where T : new()
        {
            return ExecuteDataList<T>(sql, parameters);
        }

        /// <summary>
        /// The first row as a T, or null when the query gives no row.
        /// </summary>
        public T ExecuteDataItem<T>(string sql, params SQLiteParameter[] parameters) where T : class, new()
        {
            List<T> rows = ReadRows<T>(sql, parameters, GetFields(typeof(T), true), 1);
            return rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>
        /// Writes a record whose public fields are named like the table's columns: Added inserts
        /// every field of current; Modified updates the fields that differ from original (all of
        /// them without one) in the row whose id equals current's id; Deleted deletes that row.
        /// Returns the rows changed.
        /// </summary>
        public int UpdateTableByDataItem(string tableName, DataItemState state, object original, object current)
        {
            FieldInfo[] fields = GetFields(current.GetType(), true);
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            StringBuilder sql = new StringBuilder();
            switch (state)
            {
                case DataItemState.Added:
                    StringBuilder values = new StringBuilder();
                    foreach (FieldInfo field in fields)
                    {
                        sql.Append(sql.Length == 0 ? "[" : ", [").Append(field.Name).Append("]");
                        values.Append(values.Length == 0 ? "@" : ", @").Append(field.Name);
                        parameters.Add(new SQLiteParameter("@" + field.Name, field.GetValue(current)));
                    }
                    sql.Insert(0, "insert into " + tableName + " (").Append(") values (").Append(values).Append(")");
                    break;
                case DataItemState.Modified:
                    foreach (FieldInfo field in fields)
                    {
                        object value = field.GetValue(current);
                        if (original == null || !object.Equals(value, field.GetValue(original)))
                        {
                            sql.Append(sql.Length == 0 ? "[" : ", [").Append(field.Name).Append("] = @").Append(field.Name);
                            parameters.Add(new SQLiteParameter("@" + field.Name, value));
                        }
                    }
                    if (sql.Length == 0)
                    {
                        return 0;
                    }
                    sql.Insert(0, "update " + tableName + " set ").Append(" where id = @key");
                    parameters.Add(new SQLiteParameter("@key", GetId(fields, current)));
                    break;
                case DataItemState.Deleted:
                    sql.Append("delete from " + tableName + " where id = @key");
                    parameters.Add(new SQLiteParameter("@key", GetId(fields, current)));
                    break;
                default:
                    return 0;
            }
            return ExecuteNonQuery(sql.ToString(), parameters.ToArray());
        }

        static object GetId(FieldInfo[] fields, object record)
        {
            FieldInfo id = Array.Find(fields, f => string.Equals(f.Name, "id", StringComparison.OrdinalIgnoreCase));
            return id.GetValue(record);
        }

        List<T> ReadRows<T>(string sql, SQLiteParameter[] parameters, FieldInfo[] fields, int maxRows) where T : new()
        {
            List<T> rows = new List<T>();
            using (SQLiteDataReader reader = ExecuteReader(sql, parameters))
            {
                FieldInfo[] columns = new FieldInfo[reader.FieldCount];
                PropertyInfo[] properties = new PropertyInfo[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++)
                {
                    string name = reader.GetName(i);
                    columns[i] = Array.Find(fields, f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (columns[i] == null)
                    {
                        properties[i] = Array.Find(typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance),
                            p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                    }
                }
                while (rows.Count < maxRows && reader.Read())
                {
                    object row = new T();
                    for (int i = 0; i < columns.Length; i++)
                    {
                        object value = reader.GetValue(i);
                        if (value == null || value is DBNull)
                        {
                            continue;
                        }
                        if (columns[i] != null)
                        {
                            columns[i].SetValue(row, ToFieldType(value, columns[i].FieldType));
                        }
                        else if (properties[i] != null)
                        {
                            properties[i].SetValue(row, ToFieldType(value, properties[i].PropertyType));
                        }
                    }
                    rows.Add((T)row);
                }
            }
            return rows;
        }

        static object ToFieldType(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static FieldInfo[] GetFields(Type type, bool cached)
        {
            FieldInfo[] fields;
            lock (fieldCache)
            {
                if (cached && fieldCache.TryGetValue(type, out fields))
                {
                    return fields;
                }
                fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                if (cached)
                {
                    fieldCache[type] = fields;
                }
            }
            return fields;
        }
    }
}
