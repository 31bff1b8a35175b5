using System;
using System.IO;
using System.Runtime.InteropServices;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The signed-in iCloud account that the native sync library downloads from, and where it
    /// downloads to: the account's data lands in DownloadFolderPath + LoginAccountId + "/sync".
    /// The download folder is the settings' [WorkingDirectory] iCloudBackupFolder from the first use on.
    /// </summary>
    static class iCloudBackupAndSyncManager
    {
        private static string downloadFolderPath = string.Empty;

        static iCloudBackupAndSyncManager()
        {
            DownloadFolderPath = BaseConfig.Instance.WorkingDirectory.iCloudBackupFolder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// When the native library last signed in; the download tasks sign in again once it is
        /// more than 20 minutes old.
        /// </summary>
        public static DateTime LoginTime { get; set; }

        public static string LoginAccountId { get; set; }

        public static string LoginPassword { get; set; }

        /// <summary>
        /// The folder the account folders are downloaded into, ending with a separator, as the
        /// account id is appended to it as it stands. Setting it tells the native library.
        /// </summary>
        public static string DownloadFolderPath
        {
            get { return downloadFolderPath; }
            set
            {
                downloadFolderPath = value;
                SetDownloadFolderPath(value);
            }
        }

        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int SetDownloadFolderPath(string downloadFolderPath);
    }
}
