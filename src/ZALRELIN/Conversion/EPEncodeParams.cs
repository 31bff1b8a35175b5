using System.Drawing;
using System.Drawing.Imaging;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// The format media are converted to before they are put on a phone: JPEG pictures, MP3
    /// sounds, MP4 videos.
    /// </summary>
    public class EPEncodeParams : IEncodeParams
    {
        private EPEncodeParams(string formatExt, bool image)
        {
            FormatExt = formatExt;
            this.image = image;
        }

        private readonly bool image;

        /// <summary>
        /// The format of pictures; none for sounds and videos.
        /// </summary>
        public ImageFormat ImageFormat
        {
            get { return image ? ImageFormat.Jpeg : null; }
        }

        public string FormatExt { get; private set; }

        /// <summary>
        /// The format for mediaType on a phone of platform with screenSize; every phone takes the
        /// same ones.
        /// </summary>
        public static IEncodeParams Build(Size screenSize, MediaType mediaType, MobilePlatformID platform)
        {
            switch (mediaType)
            {
                case MediaType.Audio:
                    return new EPEncodeParams("mp3", false);
                case MediaType.Video:
                    return new EPEncodeParams("mp4", false);
                default:
                    return new EPEncodeParams("jpg", true);
            }
        }
    }
}
