// Stand-in for android.content.ContentUris: the row id at the end of a content Uri.
namespace Android.Content
{
    public static class ContentUris
    {
        /// <summary>
        /// -1 for a Uri with no path; a last segment that is not a number throws.
        /// </summary>
        public static long ParseId(Android.Net.Uri contentUri)
        {
            string[] segments = contentUri.PathSegments;
            return segments.Length == 0 ? -1 : long.Parse(segments[segments.Length - 1]);
        }

        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
        {
            return contentUri.WithSegment(id.ToString());
        }
    }
}
