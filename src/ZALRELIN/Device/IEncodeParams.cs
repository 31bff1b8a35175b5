using System.Drawing.Imaging;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Target format for media converted before it is put on the device.
    /// </summary>
    public interface IEncodeParams
    {
        ImageFormat ImageFormat { get; }

        /// <summary>
        /// Extension without the dot, such as "jpg".
        /// </summary>
        string FormatExt { get; }
    }
}
