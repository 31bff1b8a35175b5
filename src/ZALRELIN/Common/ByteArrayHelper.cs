using System;
using System.Text;

namespace ZALRELIN.Common
{
    public static class ByteArrayHelper
    {
        /// <summary>
        /// Upper-case hex digits, two per byte.
        /// </summary>
        public static string ToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// count bytes from offset as upper-case hex, with a space between bytes when spaced is true.
        /// </summary>
        public static string ToHexString(byte[] bytes, int offset, int count, bool spaced)
        {
            if (!spaced)
                return Convert.ToHexString(bytes, offset, count);
            StringBuilder text = new StringBuilder(count * 3);
            for (int i = offset; i < offset + count; i++)
            {
                if (i > offset)
                    text.Append(' ');
                text.Append(bytes[i].ToString("X2"));
            }
            return text.ToString();
        }
    }
}
