/*
 * Declares the callback that native login code calls on success, on a failed verification with an
 * error code, or on a network error with HTTP and connection codes and a detail string; each
 * method returns an HRESULT to its caller.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("B8D4B782-0535-4DC7-91F6-DFE4E6C65BB1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface ILoginDelegate
    {
        [PreserveSig]
        int LoginSuccessful();

        [PreserveSig]
        int VerifyFailure(UInt32 errorCode);

        [PreserveSig]
        int NetworkError(UInt32 httpRespondCode, UInt32 connectErrorCode, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.WSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String detailString);
    }
}
