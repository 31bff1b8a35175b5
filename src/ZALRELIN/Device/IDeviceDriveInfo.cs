/*
 * Storage drives, each with a store medium and a root directory. The list finds a drive by path.
 */
using System.Collections;

namespace ZALRELIN.Device
{
    public interface IDeviceDriveInfo : IDriveInfo
    {
        StoreMedium StoreMedium { get; }

        IDeviceDirectoryInfo RootDirectory { get; }
    }

    public interface IDeviceDriveList : ICollection, IMobileReadSync
    {
        IDeviceDriveInfo Find(string path);

        bool Contains(IDeviceDriveInfo value);

        IDeviceDriveInfo this[int index] { get; }
    }
}
