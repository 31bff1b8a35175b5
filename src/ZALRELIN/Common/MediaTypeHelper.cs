using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    public static class MediaTypeHelper
    {
        public static MediaType MediaTypeByFileName(string fileName)
        {
            return MediaTypeByMimeType(MimeTypes.MimeTypeByExtension(Path.GetExtension(fileName)));
        }

        /// <summary>
        /// image/*, video/* and audio/* give Image, Video and Audio; any other or no MIME type gives
        /// Document.
        /// </summary>
        public static MediaType MediaTypeByMimeType(string mimeType)
        {
            if (mimeType != null)
            {
                if (mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    return MediaType.Image;
                if (mimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                    return MediaType.Video;
                if (mimeType.StartsWith("audio/", StringComparison.OrdinalIgnoreCase))
                    return MediaType.Audio;
            }
            return MediaType.Document;
        }
    }
}
