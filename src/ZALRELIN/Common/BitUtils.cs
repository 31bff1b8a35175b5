using System;

namespace ZALRELIN.Common
{
    public static class BitUtils
    {
        /// <summary>
        /// The index of the first occurrence of pattern in bytes at or after startIndex, or -1.
        /// </summary>
        public static int FindIndex(byte[] bytes, byte[] pattern, int startIndex)
        {
            int index = bytes.AsSpan(startIndex).IndexOf(pattern);
            return index < 0 ? -1 : startIndex + index;
        }
    }
}
