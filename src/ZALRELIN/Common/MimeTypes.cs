using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// MIME types of the files phones hold, looked up by file extension or by Apple uniform type
    /// identifier (UTI).
    /// </summary>
    public static class MimeTypes
    {
        // extension, MIME type, UTI (null where another row gives it)
        static readonly string[,] types =
        {
            { "jpg", "image/jpeg", "public.jpeg" },
            { "jpeg", "image/jpeg", null },
            { "jpg", "image/jpeg", "com.apple.paper.doc.scan" },
            { "png", "image/png", "public.png" },
            { "gif", "image/gif", "com.compuserve.gif" },
            { "heic", "image/heic", "public.heic" },
            { "heif", "image/heif", "public.heif" },
            { "tiff", "image/tiff", "public.tiff" },
            { "mov", "video/quicktime", "com.apple.quicktime-movie" },
            { "mp4", "video/mp4", "public.mpeg-4" },
            { "m4v", "video/x-m4v", "com.apple.m4v-video" },
            { "3gp", "video/3gpp", "public.3gpp" },
            { "mp3", "audio/mpeg", "public.mp3" },
            { "m4a", "audio/mp4", "com.apple.m4a-audio" },
            { "m4r", "audio/mp4", "com.apple.mpeg-4-ringtone" },
            { "aac", "audio/aac", "public.aac-audio" },
            { "wav", "audio/wav", "com.microsoft.waveform-audio" },
            { "amr", "audio/amr", "org.3gpp.adaptive-multi-rate-audio" },
            { "pdf", "application/pdf", "com.adobe.pdf" },
            { "txt", "text/plain", "public.plain-text" },
            { "rtf", "text/rtf", "public.rtf" },
            { "html", "text/html", "public.html" },
            { "vcf", "text/vcard", "public.vcard" },
            { "zip", "application/zip", "public.zip-archive" },
            { "doc", "application/msword", "com.microsoft.word.doc" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "org.openxmlformats.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel", "com.microsoft.excel.xls" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "org.openxmlformats.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint", "com.microsoft.powerpoint.ppt" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation", "org.openxmlformats.presentationml.presentation" },
            { "pages", "application/vnd.apple.pages", "com.apple.iwork.pages.sffpages" },
            { "numbers", "application/vnd.apple.numbers", "com.apple.iwork.numbers.sffnumbers" },
            { "key", "application/vnd.apple.keynote", "com.apple.iwork.keynote.sffkey" },
        };

        /// <summary>
        /// The extension may have its dot or not; null for an unknown one.
        /// </summary>
        public static string MimeTypeByExtension(string extension)
        {
            return Find(0, extension == null ? null : extension.TrimStart('.'));
        }

        /// <summary>
        /// Null for an unknown UTI.
        /// </summary>
        public static string FromUTIType(string uti)
        {
            return Find(2, uti);
        }

        static string Find(int column, string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            for (int i = 0; i < types.GetLength(0); i++)
            {
                if (string.Equals(types[i, column], key, StringComparison.OrdinalIgnoreCase))
                    return types[i, 1];
            }
            return null;
        }
    }
}
