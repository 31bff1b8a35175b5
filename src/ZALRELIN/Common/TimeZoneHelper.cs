using System;

namespace ZALRELIN.Common
{
    public static class TimeZoneHelper
    {
        /// <summary>
        /// The local time zone as an IANA id ("Europe/Berlin"), the form web services such as
        /// iCloud take; a Windows zone id is converted.
        /// </summary>
        public static string CurrentTimeZoneId
        {
            get
            {
                TimeZoneInfo zone = TimeZoneInfo.Local;
                string ianaId;
                if (!zone.HasIanaId && TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out ianaId))
                    return ianaId;
                return zone.Id;
            }
        }
    }
}
