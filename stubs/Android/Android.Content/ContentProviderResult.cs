// Stand-in for android.content.ContentProviderResult: the Uri an insert made, or the rows an
// update or delete touched.
namespace Android.Content
{
    public class ContentProviderResult : Java.Lang.Object
    {
        internal ContentProviderResult(Android.Net.Uri uri, int count)
        {
            Uri = uri;
            Count = count;
        }

        public Android.Net.Uri Uri { get; private set; }

        public int Count { get; private set; }
    }
}
