// Stand-in for android.icu.text.SimpleDateFormat over the pattern letters y, M, d, H, m, s:
// formats in its time zone (the local one unless set) and parses leniently, so a number may have
// fewer digits than its letters ("2020-1-5" fits "yyyy-MM-dd").
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Java.Text;

namespace Android.Icu.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;

        public SimpleDateFormat(string pattern)
        {
            this.pattern = pattern;
            TimeZone = new Util.TimeZone(TimeZoneInfo.Local);
        }

        public Util.TimeZone TimeZone { get; set; }

        public string Format(Java.Util.Date date)
        {
            DateTimeOffset utc = DateTimeOffset.FromUnixTimeMilliseconds(date.Time);
            return TimeZoneInfo.ConvertTime(utc, TimeZone.Info).ToString(pattern, CultureInfo.InvariantCulture);
        }

        public Java.Util.Date Parse(string text)
        {
            // A run of one letter (but y) parses one or more digits.
            string lenient = Regex.Replace(pattern, "([MdHms])\\1+", "$1");
            if (text == null || !DateTime.TryParseExact(text, lenient, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime local))
            {
                throw new ParseException("Unparseable date: \"" + text + "\"");
            }
            DateTime utc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), TimeZone.Info);
            return new Java.Util.Date(new DateTimeOffset(utc).ToUnixTimeMilliseconds());
        }
    }
}
