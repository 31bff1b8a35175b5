/*
 * Declares a native collection of snapshots read by count and index; GetItem lacks PreserveSig, so
 * a failing HRESULT throws.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("E1297AA7-873E-4FD9-AA6C-16CEF399BA6C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface ISnapshotInfos
    {
        [PreserveSig]
        Int32 GetCount();

        ISnapshotInfo GetItem(Int32 nIndex);
    }
}
