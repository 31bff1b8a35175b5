using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    /// <summary>
    /// The callback interface given to IDownloadBackupFiles.SetSyncDelegate for synced data.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ICloudSyncDataDelegate
    {
    }
}
