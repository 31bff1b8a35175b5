/*
 * Declares the native filter object returned by GetIFilterDownloadFiles, which narrows what a
 * download fetches through black lists, white lists and filter settings. Every method is
 * PreserveSig, so each returns its HRESULT as an int and none of them throws on a failing code.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("0E76CA69-B351-46D5-BA6F-6C78226F8D86")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IFilterDownloadFiles
    {
        /// <summary>
        /// The black-list methods use the WSTRMarshaler custom marshaler, while the white-list add
        /// and remove methods use BSTRMarshaler; each parameter must match what its native method
        /// expects.
        /// </summary>
        [PreserveSig]
        int AddBlackListFile([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.WSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String blackList);
        [PreserveSig]
        int RemoveBlackListFile([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.WSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String blackList);
        [PreserveSig]
        int ClearAllBlackList();
        [PreserveSig]
        int AddWhiteListFile([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String whiteList);
        [PreserveSig]
        int RemoveWhiteListFile([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String whiteList);
        [PreserveSig]
        int ClearAllWhiteList();
        /// <summary>
        /// buf has no MarshalAs, so it uses default COM string marshaling, unlike the single-entry
        /// add and remove methods.
        /// </summary>
        [PreserveSig]
        int AddWhiteListFromString(String buf, Int32 c);
        [PreserveSig]
        int AddBlackListFromString(String buf, Int32 c);
        [PreserveSig]
        int AddFilterSetting(int UserDataType);
        [PreserveSig]
        int ClearFilterSetting();
    }
}
