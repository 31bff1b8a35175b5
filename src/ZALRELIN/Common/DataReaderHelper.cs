using System;
using System.Data;
using System.Globalization;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Column reads that give a default for NULL instead of throwing.
    /// </summary>
    public static class DataReaderHelper
    {
        public static object GetValue(this IDataRecord record, int i, object defaultValue)
        {
            return record.IsDBNull(i) ? defaultValue : record.GetValue(i);
        }

        public static string GetString(this IDataRecord record, int i, string defaultValue)
        {
            object value = record.GetValue(i, null);
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// defaultValue also for a value that is not a whole number in the int range.
        /// </summary>
        public static int GetInt32(this IDataRecord record, int i, int defaultValue)
        {
            int result;
            return int.TryParse(record.GetString(i, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)
                ? result : defaultValue;
        }
    }
}
