using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The kinds of iCloud data a download covers. The first five carry the type codes the native
    /// sync library takes (iCloudDownData) and reports back with.
    /// </summary>
    [Flags]
    public enum iCloudBackupContentTypes
    {
        None = 0,
        Contacts = 1,
        Calendar = 2,
        Photos = 4,
        Notes = 8,
        Reminders = 16,
        CameraPhotos = 32,
        CameraVideos = 64,
    }
}
