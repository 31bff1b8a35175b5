/*
 * Declares the COM interface through which managed code drives a native downloader of cloud backup
 * snapshots and a sync pass, each with start, pause, resume and stop calls. Keep the members in
 * their declared order, because a ComImport interface binds each method to the native vtable slot
 * at the same position.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("977F1B65-90B8-4859-B63F-5D9E4B71E7BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IDownloadBackupFiles
    {
        /// <summary>
        /// PreserveSig methods return the native HRESULT as an int instead of throwing, so the
        /// caller must check the value itself.
        /// </summary>
        [PreserveSig]
        int SetDownloadFolderPath([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String downloadFolderPath);
        [PreserveSig]
        int ChooseDownloadBackupData(int nDeviceIndex, int nSnapshotIndex);
        /// <summary>
        /// This method and SetIDownloadDelegate lack PreserveSig, so a failing HRESULT is raised as
        /// an exception and the declared return is the native out value.
        /// </summary>
        IFilterDownloadFiles GetIFilterDownloadFiles();
        void SetIDownloadDelegate(IDownloadDelegate pIDownloadDelegate);
        [PreserveSig]
        int StartDownload();
        [PreserveSig]
        int PauseDownload();
        [PreserveSig]
        int ResumeDownload();
        [PreserveSig]
        int StopDownload();
        [PreserveSig]
        int StartSync();
        [PreserveSig]
        int PauseSync();
        [PreserveSig]
        int ResumeSync();
        [PreserveSig]
        int StopSync();
        [PreserveSig]
        int SetSyncDelegate(ICloudSyncDataDelegate pICloudSyncDataDelegate);
    }
}
