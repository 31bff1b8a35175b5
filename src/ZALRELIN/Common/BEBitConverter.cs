using System.Buffers.Binary;

namespace ZALRELIN.Common
{
    /// <summary>
    /// BitConverter in big-endian (network) byte order.
    /// </summary>
    public static class BEBitConverter
    {
        public static byte[] GetBytes(int value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, value);
            return bytes;
        }
    }
}
