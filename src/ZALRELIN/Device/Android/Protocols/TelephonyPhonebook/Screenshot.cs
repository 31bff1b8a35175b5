using System;
using System.Buffers.Binary;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android.Protocols.TelephonyPhonebook
{
    /// <summary>
    /// A picture of the phone's screen, read through adb's framebuffer service: the adb server on
    /// 127.0.0.1 at the settings' [Adb] ServerPort is asked for host:transport:serial and
    /// framebuffer:, which answers a header of little-endian 32-bit values (version; bits per
    /// pixel; the color space in version 2; size; width; height; offset and length of red, blue,
    /// green and alpha) and then the pixels.
    /// </summary>
    public class Screenshot
    {
        private readonly string serial;

        static Screenshot()
        {
            // System.Drawing.Common 6 draws through libgdiplus off Windows once this switch is on.
            AppContext.SetSwitch("System.Drawing.EnableUnixSupport", true);
        }

        public Screenshot(string serial)
        {
            this.serial = serial;
        }

        public Bitmap GetScreenshot()
        {
            int width, height;
            int[] argb = ReadFrame(out width, out height);
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(argb, 0, bits.Scan0, argb.Length);
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        /// <summary>
        /// The screen as it is now: its pixels as 32-bit ARGB, row by row.
        /// </summary>
        public int[] ReadFrame(out int width, out int height)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", BaseConfig.Instance.Adb.ServerPort))
            using (NetworkStream stream = client.GetStream())
            {
                Request(stream, "host:transport:" + serial);
                Request(stream, "framebuffer:");
                uint version = ReadUInt(stream);
                if (version != 1 && version != 2)
                    throw new NotSupportedException("framebuffer version " + version);
                uint[] head = new uint[version == 2 ? 13 : 12];
                for (int i = 0; i < head.Length; i++)
                    head[i] = ReadUInt(stream);
                int at = version == 2 ? 2 : 1;
                int bytes = (int)head[0] / 8;
                width = (int)head[at + 1];
                height = (int)head[at + 2];
                byte[] data = new byte[head[at]];
                stream.ReadExactly(data, 0, data.Length);
                int[] argb = new int[width * height];
                for (int i = 0; i < argb.Length; i++)
                {
                    uint v = 0;
                    for (int b = 0; b < bytes; b++)
                        v |= (uint)data[i * bytes + b] << (8 * b);
                    uint alpha = head[at + 10] == 0 ? 255 : Part(v, head[at + 9], head[at + 10]);
                    argb[i] = (int)(alpha << 24 | Part(v, head[at + 3], head[at + 4]) << 16
                        | Part(v, head[at + 7], head[at + 8]) << 8 | Part(v, head[at + 5], head[at + 6]));
                }
                return argb;
            }
        }

        /// <summary>
        /// One color of a pixel, scaled to 0..255.
        /// </summary>
        private static uint Part(uint pixel, uint offset, uint length)
        {
            uint max = (1u << (int)length) - 1;
            return ((pixel >> (int)offset) & max) * 255 / max;
        }

        private static void Request(Stream stream, string service)
        {
            byte[] request = Encoding.ASCII.GetBytes(service.Length.ToString("x4") + service);
            stream.Write(request, 0, request.Length);
            byte[] status = new byte[4];
            stream.ReadExactly(status, 0, 4);
            if (Encoding.ASCII.GetString(status) == "OKAY")
                return;
            stream.ReadExactly(status, 0, 4);
            byte[] message = new byte[Convert.ToInt32(Encoding.ASCII.GetString(status), 16)];
            stream.ReadExactly(message, 0, message.Length);
            throw new IOException(Encoding.ASCII.GetString(message));
        }

        private static uint ReadUInt(Stream stream)
        {
            byte[] value = new byte[4];
            stream.ReadExactly(value, 0, 4);
            return BinaryPrimitives.ReadUInt32LittleEndian(value);
        }
    }
}
