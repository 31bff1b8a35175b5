/*
 * Declares the native object that fetches backup information, takes an IGetBackupInfoDelegate for
 * callbacks and exposes the result through GetIDeviceBackupInfos.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("C45A9663-14F9-447D-8983-8390F1517601")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IGetBackupInfo
    {
        void SetIGetBackupInfoDelegate(IGetBackupInfoDelegate pGetBackupInfoDelegate);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT throws and the int is the native out value.
        /// </summary>
        int StartGetBackupInfo();

        int CancelGetBackupInfo();

        IDeviceBackupInfos GetIDeviceBackupInfos();
    }
}
