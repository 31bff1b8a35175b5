// Part of the stand-in phone (AdbPhone): "framebuffer:", the picture of the screen. As adbd does, it
// takes what screencap writes, here the file screen.raw in the phone's folder: width, height, pixel
// format and color space (little-endian 32-bit values), then the pixels. It answers a version 2
// header (version, bits per pixel, color space, size, width, height, then offset and length of red,
// blue, green and alpha, as 32-bit values) and the pixels. The formats are Android's RGBA_8888 (1),
// RGBX_8888 (2), RGB_888 (3) and RGB_565 (4); no screen or another format closes the stream.
using System;
using System.IO;

namespace Phone
{
    internal static class AdbFramebuffer
    {
        public static void Run(AdbPhone phone, AdbStream stream)
        {
            string file = Path.Combine(phone.Root, "screen.raw");
            if (!File.Exists(file))
                return;
            byte[] screen = File.ReadAllBytes(file);
            uint width = BitConverter.ToUInt32(screen, 0), height = BitConverter.ToUInt32(screen, 4);
            uint format = BitConverter.ToUInt32(screen, 8), colorSpace = BitConverter.ToUInt32(screen, 12);
            // Bits per pixel, then offset and length of red, blue, green and alpha.
            uint[] layout;
            switch (format)
            {
                case 1: layout = new uint[] { 32, 0, 8, 16, 8, 8, 8, 24, 8 }; break;
                case 2: layout = new uint[] { 32, 0, 8, 16, 8, 8, 8, 24, 0 }; break;
                case 3: layout = new uint[] { 24, 0, 8, 16, 8, 8, 8, 24, 0 }; break;
                case 4: layout = new uint[] { 16, 11, 5, 0, 5, 5, 6, 0, 0 }; break;
                default: return;
            }
            uint size = width * height * layout[0] / 8;
            uint[] head = { 2, layout[0], colorSpace, size, width, height, layout[1], layout[2], layout[3], layout[4], layout[5], layout[6], layout[7], layout[8] };
            byte[] frame = new byte[head.Length * 4 + size];
            Buffer.BlockCopy(head, 0, frame, 0, head.Length * 4);
            Array.Copy(screen, 16, frame, head.Length * 4, size);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
