using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A directory on a local drive, whose free space can be read.
    /// </summary>
    public interface IDirectoryInfoDrive
    {
        DriveInfo DriveInfo { get; }
    }
}
