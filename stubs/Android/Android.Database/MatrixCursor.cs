// Stand-in for android.database.MatrixCursor: a cursor over rows held in memory. Values convert
// as SQLite's do: NULL reads as null text and as 0, text that is not a number as 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Android.Database
{
    public class MatrixCursor : ICursor
    {
        readonly string[] columnNames;
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        public MatrixCursor(string[] columnNames)
        {
            this.columnNames = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            rows.Add(columnValues);
        }

        public int Count
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// -1 before the first row, Count after the last.
        /// </summary>
        public int Position
        {
            get { return position; }
        }

        public bool MoveToFirst()
        {
            position = rows.Count > 0 ? 0 : rows.Count;
            return rows.Count > 0;
        }

        public bool MoveToNext()
        {
            position = Math.Min(position + 1, rows.Count);
            return position < rows.Count;
        }

        public bool IsNull(int columnIndex)
        {
            return Value(columnIndex) == null;
        }

        public string GetString(int columnIndex)
        {
            object value = Value(columnIndex);
            byte[] blob = value as byte[];
            return blob != null ? Encoding.UTF8.GetString(blob) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public long GetLong(int columnIndex)
        {
            object value = Value(columnIndex);
            if (value is string)
            {
                long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number);
                return number;
            }
            return value == null || value is byte[] ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(int columnIndex)
        {
            return (int)GetLong(columnIndex);
        }

        public byte[] GetBlob(int columnIndex)
        {
            object value = Value(columnIndex);
            return value == null || value is byte[] ? (byte[])value : Encoding.UTF8.GetBytes(GetString(columnIndex));
        }

        public void Close()
        {
            rows.Clear();
            position = -1;
        }

        object Value(int columnIndex)
        {
            if (position < 0 || position >= rows.Count)
            {
                throw new IndexOutOfRangeException("Index " + position + " requested, with a size of " + rows.Count);
            }
            if (columnIndex < 0 || columnIndex >= columnNames.Length)
            {
                throw new IndexOutOfRangeException("Column " + columnIndex + " of " + columnNames.Length);
            }
            return rows[position][columnIndex];
        }
    }
}
