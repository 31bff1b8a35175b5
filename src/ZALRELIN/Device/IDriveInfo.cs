using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A drive or storage volume, with the members of System.IO.DriveInfo.
    /// </summary>
    public interface IDriveInfo
    {
        IDirectoryInfo RootDirectory { get; }

        string Name { get; }

        string VolumeLabel { get; }

        string DriveFormat { get; }

        DriveType DriveType { get; }

        bool IsReady { get; }

        long TotalSize { get; }

        long TotalFreeSpace { get; }

        long AvailableFreeSpace { get; }
    }
}
