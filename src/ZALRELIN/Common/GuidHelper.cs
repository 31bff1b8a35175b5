using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// UUIDs as Apple stores them: upper-case text, or 16 bytes in network (big-endian) order.
    /// </summary>
    public static class GuidHelper
    {
        public static string ToUUIDString(Guid guid)
        {
            return guid.ToString("D").ToUpperInvariant();
        }

        public static Guid Parse(byte[] bytes)
        {
            return new Guid(bytes, true);
        }

        public static byte[] GetBytes(string uuid)
        {
            return Guid.Parse(uuid).ToByteArray(true);
        }
    }
}
