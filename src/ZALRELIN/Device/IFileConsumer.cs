using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A place to write a file to: a local file, a stream or a file on a device.
    /// </summary>
    public interface IFileConsumer
    {
        Stream OpenWrite();
    }
}
