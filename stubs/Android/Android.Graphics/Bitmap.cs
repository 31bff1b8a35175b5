// Stand-in for android.graphics.Bitmap: a decoded image that Compress encodes again, with
// SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public enum CompressFormat
        {
            Jpeg
        }

        /// <summary>
        /// Writes the image to stream in the format, at quality 0..100.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, quality);
        }
    }
}
