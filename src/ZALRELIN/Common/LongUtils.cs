using System;
using System.Globalization;

namespace ZALRELIN.Common
{
    public static class LongUtils
    {
        static readonly string[] units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// A byte count in 1024-based units with up to two decimals, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string ToBinaryBytesString(this long bytes)
        {
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}
