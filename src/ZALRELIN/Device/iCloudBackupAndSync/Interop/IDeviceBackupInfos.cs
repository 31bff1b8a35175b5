using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    /// <summary>
    /// The list of devices with iCloud backups that IGetBackupInfo.GetIDeviceBackupInfos hands out.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IDeviceBackupInfos
    {
    }
}
