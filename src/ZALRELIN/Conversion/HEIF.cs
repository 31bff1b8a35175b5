using System;
using System.IO;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// HEIF/HEIC images (the iPhone's photo format), told apart by file name.
    /// </summary>
    public static partial class HEIF
    {
        public static bool IsHEICFile(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && IsHEICFileExtension(Path.GetExtension(fileName));
        }

        /// <summary>
        /// The extension with or without its dot: heic, heif, .HEIC...
        /// </summary>
        public static bool IsHEICFileExtension(string extension)
        {
            string ext = (extension ?? string.Empty).TrimStart('.');
            return ext.Equals("heic", StringComparison.OrdinalIgnoreCase) || ext.Equals("heif", StringComparison.OrdinalIgnoreCase);
        }
    }
}
