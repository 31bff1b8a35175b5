/*
 * Declares the callback that the native side calls to report the start, progress, success, failure
 * and network errors of a backup-information fetch; each method returns an HRESULT to its native
 * caller.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("3C1B6879-3DE8-43AE-A65C-0DD1DC9625A0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IGetBackupInfoDelegate
    {
        [PreserveSig]
        int BeginGetICloudInfo();

        [PreserveSig]
        int GetICloudInfoSuccess();

        [PreserveSig]
        int GetICloudInfoProgress(UInt32 nProgress);

        [PreserveSig]
        int GetICloudInfoFailure(UInt32 errorCode);

        /// <summary>
        /// detailString uses WSTRMarshaler, the same as ILoginDelegate.NetworkError.
        /// </summary>
        [PreserveSig]
        int NetworkError(UInt32 httpRespondCode, UInt32 connectErrorCode, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.WSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String detailString);
    }
}
