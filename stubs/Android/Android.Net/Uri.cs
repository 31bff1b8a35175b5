// Stand-in for android.net.Uri over the "content://authority/path?query" form the contacts
// provider takes.
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// The text between "scheme://" and the path.
        /// </summary>
        internal string Authority
        {
            get { return Hierarchy.Split('/')[0]; }
        }

        internal string[] PathSegments
        {
            get { return Hierarchy.Split('/').Skip(1).Where(s => s.Length > 0).ToArray(); }
        }

        /// <summary>
        /// A copy with one more path segment, put before the query.
        /// </summary>
        internal Uri WithSegment(string segment)
        {
            int query = text.IndexOf('?');
            return query < 0 ? new Uri(text + "/" + segment) : new Uri(text.Substring(0, query) + "/" + segment + text.Substring(query));
        }

        string Hierarchy
        {
            get
            {
                string s = text.Split('?', '#')[0];
                int scheme = s.IndexOf("://");
                return scheme < 0 ? s : s.Substring(scheme + 3);
            }
        }
    }
}
