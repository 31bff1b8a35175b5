/*
 * Declares read access to one backup snapshot: its ID, device name, system version, size, backup
 * time and a completeness flag. Every member is PreserveSig, so each value is the raw native
 * return with no HRESULT to check.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("B5F88769-0BBA-4E5C-84F3-4E04883F3DD5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface ISnapshotInfo
    {
        [PreserveSig]
        Int32 GetSnapshotID();

        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")]
        [PreserveSig]
        String GetDeviceName();

        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")]
        [PreserveSig]
        String GetSystemVersion();

        /// <summary>
        /// The size is unsigned 64-bit; casting it to long turns values above long.MaxValue
        /// negative.
        /// </summary>
        [PreserveSig]
        UInt64 GetSnapshotSize();

        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")]
        [PreserveSig]
        String GetBackupTime();

        /// <summary>
        /// A bool return marshals by default as a 4-byte Win32 BOOL, where any nonzero value reads
        /// as true.
        /// </summary>
        [PreserveSig]
        bool IsCompleteBackup();
    }
}
