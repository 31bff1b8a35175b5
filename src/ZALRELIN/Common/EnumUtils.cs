using System;

namespace ZALRELIN.Common
{
    public static class EnumUtils
    {
        /// <summary>
        /// True when every bit of flag is set in value.
        /// </summary>
        public static bool IsSet<T>(this T value, T flag) where T : struct, Enum
        {
            return value.HasFlag(flag);
        }
    }
}
