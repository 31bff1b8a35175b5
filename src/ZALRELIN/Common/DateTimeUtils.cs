using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Converts Apple times (seconds since 2001-01-01 UTC) and Unix times (seconds since
    /// 1970-01-01 UTC).
    /// </summary>
    public static class DateTimeUtils
    {
        static readonly DateTime epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A local or unspecified time is taken as local time.
        /// </summary>
        public static double ToEpoch2001(this DateTime time)
        {
            return (time.ToUniversalTime() - epoch2001).TotalSeconds;
        }

        /// <summary>
        /// The time in local time.
        /// </summary>
        public static DateTime DateTimeFrom2001(double seconds)
        {
            return DateTimeFrom2001(seconds, DateTimeKind.Local);
        }

        /// <summary>
        /// The time in UTC for DateTimeKind.Utc, else in local time.
        /// </summary>
        public static DateTime DateTimeFrom2001(double seconds, DateTimeKind kind)
        {
            DateTime time = epoch2001.AddSeconds(seconds);
            return kind == DateTimeKind.Utc ? time : time.ToLocalTime();
        }

        /// <summary>
        /// A Unix time in local time.
        /// </summary>
        public static DateTime DateTimeFromEpoch(long seconds)
        {
            return DateTime.UnixEpoch.AddSeconds(seconds).ToLocalTime();
        }
    }
}
