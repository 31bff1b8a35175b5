// Stand-in for java.util.Date: a moment as milliseconds since 1970-01-01 UTC.
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public long Time { get; set; }
    }
}
