// Stand-in for android.icu.util.TimeZone: a zone looked up by its id, GMT for an unknown id.
using System;

namespace Android.Icu.Util
{
    public class TimeZone : Java.Lang.Object
    {
        internal TimeZone(TimeZoneInfo info)
        {
            Info = info;
        }

        internal TimeZoneInfo Info { get; private set; }

        public static TimeZone GetTimeZone(string id)
        {
            try
            {
                return new TimeZone(id == "GMT" || id == "UTC" ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(id));
            }
            catch (TimeZoneNotFoundException)
            {
                return new TimeZone(TimeZoneInfo.Utc);
            }
        }
    }
}
