// Part of the stand-in for the phone's contacts provider (authority com.android.contacts): the
// tables raw_contacts, data and groups, kept in memory. Each raw contact is its own contact (no
// joining of raw contacts). Deleting a raw contact, a whole contact or a group marks its rows
// deleted=1, as the provider does for a caller that is not a sync adapter; deleting data rows
// removes them. A name row written without a display name (data1) gets one joined from its parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Database;

namespace Android.Content
{
    internal class ContactsProvider
    {
        public const string Authority = "com.android.contacts";
        const string NameType = "vnd.android.cursor.item/name";
        const int MaxBatchSize = 500;

        readonly Dictionary<string, SortedDictionary<long, Dictionary<string, object>>> tables = new Dictionary<string, SortedDictionary<long, Dictionary<string, object>>>
        {
            { "raw_contacts", new SortedDictionary<long, Dictionary<string, object>>() },
            { "data", new SortedDictionary<long, Dictionary<string, object>>() },
            { "groups", new SortedDictionary<long, Dictionary<string, object>>() }
        };
        readonly Dictionary<string, long> lastIds = new Dictionary<string, long> { { "raw_contacts", 0 }, { "data", 0 }, { "groups", 0 } };
        long lastContactId;

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            lock (this)
            {
                IEnumerable<Dictionary<string, object>> rows = Rows(uri, selection, selectionArgs, out string table);
                if (!string.IsNullOrWhiteSpace(sortOrder))
                {
                    IOrderedEnumerable<Dictionary<string, object>> sorted = null;
                    foreach (string term in sortOrder.Split(','))
                    {
                        string[] parts = term.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        string column = parts[0];
                        bool descending = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                        Func<Dictionary<string, object>, object> key = row => row.TryGetValue(column, out object value) ? value : null;
                        sorted = sorted == null
                            ? (descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance))
                            : (descending ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
                    }
                    rows = sorted;
                }
                string[] columns = projection ?? tables[table].Values.SelectMany(row => row.Keys).Distinct().ToArray();
                MatrixCursor cursor = new MatrixCursor(columns);
                foreach (Dictionary<string, object> row in rows)
                {
                    cursor.AddRow(columns.Select(c => row.TryGetValue(c, out object value) ? value : null).ToArray());
                }
                return cursor;
            }
        }

        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            lock (this)
            {
                string table = Table(uri, out long? id);
                if (id != null || !lastIds.ContainsKey(table))
                {
                    throw new ArgumentException("Cannot insert into " + uri);
                }
                Dictionary<string, object> row = new Dictionary<string, object>();
                if (table == "raw_contacts")
                {
                    row["contact_id"] = ++lastContactId;
                    row["starred"] = 0;
                    row["version"] = 1;
                    row["dirty"] = 1;
                }
                else if (table == "data")
                {
                    row["is_primary"] = 0;
                    row["is_super_primary"] = 0;
                }
                row["deleted"] = 0;
                Write(table, row, values);
                if (table == "data" && (!row.TryGetValue("raw_contact_id", out object raw) || raw == null || !row.TryGetValue("mimetype", out object type) || type == null))
                {
                    throw new ArgumentException("A data row needs raw_contact_id and mimetype");
                }
                long newId = ++lastIds[table];
                row["_id"] = newId;
                tables[table][newId] = row;
                return Android.Net.Uri.Parse("content://" + Authority + "/" + table + "/" + newId);
            }
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            lock (this)
            {
                List<Dictionary<string, object>> rows = Rows(uri, where, selectionArgs, out string table).ToList();
                foreach (Dictionary<string, object> row in rows)
                {
                    Write(table, row, values);
                }
                return rows.Count;
            }
        }

        public int Delete(Android.Net.Uri uri, string where, string[] selectionArgs)
        {
            lock (this)
            {
                List<Dictionary<string, object>> rows = Rows(uri, where, selectionArgs, out string table).ToList();
                foreach (Dictionary<string, object> row in rows)
                {
                    if (table == "data")
                    {
                        tables[table].Remove(Convert.ToInt64(row["_id"]));
                    }
                    else
                    {
                        row["deleted"] = 1;
                        row["dirty"] = 1;
                    }
                }
                return rows.Count;
            }
        }

        /// <summary>
        /// Applies the operations in order. More than 500 in one batch are refused, as the
        /// provider refuses them.
        /// </summary>
        public ContentProviderResult[] ApplyBatch(ContentResolver resolver, IList<ContentProviderOperation> operations)
        {
            if (operations.Count > MaxBatchSize)
            {
                throw new OperationApplicationException("Too many content provider operations between yield points. The maximum number of operations per yield point is " + MaxBatchSize);
            }
            lock (this)
            {
                return operations.Select(op => op.Apply(resolver)).ToArray();
            }
        }

        /// <summary>
        /// The rows the Uri (with its id, if any) and the selection name. A whole contact
        /// (contacts/ID) stands for the raw contacts of that contact_id.
        /// </summary>
        IEnumerable<Dictionary<string, object>> Rows(Android.Net.Uri uri, string selection, string[] selectionArgs, out string table)
        {
            table = Table(uri, out long? id);
            string idColumn = "_id";
            if (table == "contacts")
            {
                table = "raw_contacts";
                idColumn = "contact_id";
            }
            if (!tables.ContainsKey(table))
            {
                throw new ArgumentException("Unknown URI " + uri);
            }
            Func<IDictionary<string, object>, bool> test = Selection.Compile(selection, selectionArgs);
            return tables[table].Values.Where(row => (id == null || Convert.ToInt64(row[idColumn]) == id) && test(row)).ToList();
        }

        static string Table(Android.Net.Uri uri, out long? id)
        {
            string[] segments = uri.PathSegments;
            id = null;
            if (uri.Authority != Authority || segments.Length == 0)
            {
                throw new ArgumentException("Unknown URI " + uri);
            }
            if (segments.Length > 1)
            {
                id = long.Parse(segments[1], CultureInfo.InvariantCulture);
            }
            return segments[0];
        }

        static void Write(string table, Dictionary<string, object> row, ContentValues values)
        {
            foreach (KeyValuePair<string, object> value in values.Entries)
            {
                if (value.Key != "_id")
                {
                    row[value.Key] = value.Value;
                }
            }
            if (table == "data" && NameType.Equals(row.TryGetValue("mimetype", out object type) ? type : null)
                && string.IsNullOrEmpty(row.TryGetValue("data1", out object display) ? display as string : null))
            {
                // prefix, given, middle, family, suffix
                string joined = string.Join(" ", new[] { "data4", "data2", "data5", "data3", "data6" }
                    .Select(c => row.TryGetValue(c, out object part) ? part as string : null).Where(p => !string.IsNullOrEmpty(p)));
                row["data1"] = joined.Length > 0 ? joined : null;
            }
        }

        /// <summary>
        /// SQLite's order: NULL first, then numbers, then text.
        /// </summary>
        class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object a, object b)
            {
                if (a == null || b == null)
                {
                    return (a == null ? 0 : 1) - (b == null ? 0 : 1);
                }
                bool an = Selection.TryNumber(a, out double x);
                bool bn = Selection.TryNumber(b, out double y);
                if (an && bn)
                {
                    return x.CompareTo(y);
                }
                if (an != bn)
                {
                    return an ? -1 : 1;
                }
                return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            }
        }
    }
}
