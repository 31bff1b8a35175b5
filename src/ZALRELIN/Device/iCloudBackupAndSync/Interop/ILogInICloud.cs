/*
 * Declares the native login object, which takes an ILoginDelegate through SetLoginDelegate and
 * offers two LoginICloud overloads, one with an added verification code.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("589330EA-03F8-4AA2-9876-7B3C398488B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface ILogInICloud
    {
        void SetLoginDelegate(ILoginDelegate loginDelegate);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT surfaces as an exception, and the I4 return is
        /// the native out value rather than the HRESULT.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        int LoginICloud([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String userID, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String password);

        /// <summary>
        /// This overload takes the next vtable slot. COM does not pick overloads by signature, so
        /// swapping the two declarations would call the wrong native method.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        int LoginICloud([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String userID, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String password, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String verification_code);
    }
}
