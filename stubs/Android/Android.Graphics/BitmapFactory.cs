// Stand-in for android.graphics.BitmapFactory, decoding with SkiaSharp (JPEG, PNG, BMP, GIF,
// WebP...).
using SkiaSharp;

namespace Android.Graphics
{
    public static class BitmapFactory
    {
        /// <summary>
        /// Null for data that is not an image it can decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (SKData bytes = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length)))
            using (SKCodec codec = SKCodec.Create(bytes))
            {
                return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
            }
        }
    }
}
