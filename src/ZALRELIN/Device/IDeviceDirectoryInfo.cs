/*
 * A device directory whose Contents list holds its files, subdirectories and links.
 */
namespace ZALRELIN.Device
{
    public interface IDeviceDirectoryInfo : IDeviceFileSystemInfo, IMutableDirectoryInfo, IDirectoryInfoMakeLink
    {
        IDeviceFileInfoList Contents { get; }
    }
}
