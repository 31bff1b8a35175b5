using System;

namespace ZALRELIN.Device.Base.Utility
{
    /// <summary>
    /// Both conversions leave DateTime.MinValue untouched, so an unset field still equals MinValue
    /// afterwards and is not shifted by the local offset.
    /// </summary>
    public static class DateTimeUtility
    {
        /// <summary>
        /// if value is DateTime.MinValue then return it, else return value.ToUniversalTime()
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime LocalToUtc(DateTime value)
        {
            if (value != DateTime.MinValue)
            {
                return value.ToUniversalTime();
            }
            return value;
        }

        /// <summary>
        /// if value is DateTime.MinValue then return it, else return value.ToLocalTime()
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime UtcToLocal(DateTime value)
        {
            if (value != DateTime.MinValue)
            {
                return value.ToLocalTime();
            }
            return value;
        }
    }
}
