// Stand-in for android.content.ContentValues: the column values of a row to write.
using System.Collections.Generic;

namespace Android.Content
{
    public class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ContentValues()
        {
        }

        public ContentValues(ContentValues from)
        {
            values = new Dictionary<string, object>(from.values);
        }

        public void Put(string key, string value)
        {
            values[key] = value;
        }

        public void Put(string key, int value)
        {
            values[key] = value;
        }

        public void Put(string key, long value)
        {
            values[key] = value;
        }

        public void Put(string key, byte[] value)
        {
            values[key] = value;
        }

        public void PutNull(string key)
        {
            values[key] = null;
        }

        public void Clear()
        {
            values.Clear();
        }

        public int Size()
        {
            return values.Count;
        }

        internal IEnumerable<KeyValuePair<string, object>> Entries
        {
            get { return values; }
        }
    }
}
