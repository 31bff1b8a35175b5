using System;
using System.Data;
using System.Globalization;

namespace ZALRELIN.Common.Data
{
    /// <summary>
    /// Column reads from a DataRow that give an empty value for NULL or a column the row does not
    /// have, instead of throwing.
    /// </summary>
    public static class DataRowHelper
    {
        static object GetValue(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? row[column] : null;
        }

        public static string SafeGetStr(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int SafeGetInt(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static long SafeGetLong(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
    }
}
