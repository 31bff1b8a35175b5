// Stand-in for the native HEIF/HEIC decoder behind ZALRELIN.Conversion.HEIF. It does not decode:
// the "converted" file is the input's bytes, written where the output is asked for. A false result
// (the input cannot be read, the output cannot be written) is what the callers take as a failed
// conversion.
using System;
using System.Drawing.Imaging;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    public static partial class HEIF
    {
        /// <summary>
        /// forceExit: stop the decoder after this file (the native one keeps running).
        /// </summary>
        public static bool ConvertToJpeg(string sourceFile, string destFile, bool forceExit)
        {
            return ConvertTo(new FileProvider(sourceFile), new FileConsumer(destFile), ImageFormat.Jpeg);
        }

        public static bool ConvertTo(IFileProvider source, IFileConsumer dest, ImageFormat format)
        {
            try
            {
                using (Stream input = source.OpenRead())
                using (Stream output = dest.OpenWrite())
                    input.CopyTo(output);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
