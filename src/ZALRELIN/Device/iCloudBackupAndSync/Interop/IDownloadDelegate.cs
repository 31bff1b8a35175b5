/*
 * Declares the callback interface that the native downloader calls to report listing, state
 * changes, progress, completion and failures of a backup download; managed code implements it and
 * hands it to SetIDownloadDelegate.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync.Interop
{
    [Guid("15EE7C04-E5D4-4F93-BB3B-AE2016BC26BC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IDownloadDelegate
    {
        [PreserveSig]
        void GetListFilesSuccessful();
        [PreserveSig]
        void BeginDownloadBackupFiles();
        [PreserveSig]
        void PauseDownloadBackupFiles();
        [PreserveSig]
        void ResumeDownloadBackupFiles();
        [PreserveSig]
        void StopDownloadBackupFiles();
        /// <summary>
        /// Both values are 64-bit, so large totals fit without wrapping.
        /// </summary>
        [PreserveSig]
        void DownloadFileSize(long downloadSize, long totalSize);
        [PreserveSig]
        void SnapshotDataHaveChange();
        [PreserveSig]
        void SuccessfulDownloadAllFiles();
        [PreserveSig]
        void FailToDownloadAllFiles(UInt32 errorCode);
        /// <summary>
        /// detailInfo goes through the BSTRMarshaler custom marshaler rather than default string
        /// marshaling.
        /// </summary>
        [PreserveSig]
        void OneItemDownloadFail(UInt32 httpRespondCode, UInt32 networkErrorCode, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.BSTRMarshaler, VirtualFS, Version=3.1.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] String detailInfo);
    }
}
