namespace ZALRELIN.Common
{
    public static class BitConverterHelper
    {
        /// <summary>
        /// Reads count bytes (at most four) from startIndex as one big-endian number: the first byte
        /// is the most significant.
        /// </summary>
        public static uint ToUInt32(byte[] bytes, int startIndex, int count)
        {
            uint value = 0;
            for (int i = startIndex; i < startIndex + count; i++)
                value = (value << 8) | bytes[i];
            return value;
        }
    }
}
