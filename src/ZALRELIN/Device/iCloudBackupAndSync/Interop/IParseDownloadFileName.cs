/*
 * Declares a native helper that takes a list file path and maps downloaded file names; both
 * strings cross the boundary through the BSTRMarshaler custom marshaler.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("00832F78-1C88-465F-A1C3-D3B015022E91")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IParseDownloadFileName
    {
        [PreserveSig]
        int SetListFilePath([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String listFilePath);
        /// <summary>
        /// With PreserveSig, the native method returns the string directly, so no HRESULT is
        /// available and a failure cannot raise an exception here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")]
        [PreserveSig]
        String MapDownloadFileName([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String fileName);
    }
}
