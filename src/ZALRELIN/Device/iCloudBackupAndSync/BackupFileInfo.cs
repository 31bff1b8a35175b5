using System.IO;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iPhone backup downloaded from iCloud into the folder FilePath, its files laid out by
    /// domain and path as on the phone (HomeDomain/Library/...). The *FullPath properties name the
    /// app databases the readers open.
    /// </summary>
    class BackupFileInfo
    {
        private readonly string filePath;

        public BackupFileInfo(string filePath)
        {
            this.filePath = filePath;
        }

        public string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// The device that reads this backup; it sets itself here when it is made.
        /// </summary>
        public iCloudBackupAndSyncDevice Device { get; internal set; }

        /// <summary>
        /// Whether the iCloud data chosen for download has come down into the backup's folders.
        /// </summary>
        public bool IsSyncLoaded { get; set; }

        public iCloudBackupDownloadState DownloadState { get; set; }

        public string ContactDBFullPath
        {
            get { return GetFullPath("HomeDomain/Library/AddressBook/AddressBook.sqlitedb"); }
        }

        public string ContactImageDBFullPath
        {
            get { return GetFullPath("HomeDomain/Library/AddressBook/AddressBookImages.sqlitedb"); }
        }

        /// <summary>
        /// The phone's accounts, whose descriptions name the contact stores.
        /// </summary>
        public string ContactAccountDBFullPath
        {
            get { return GetFullPath("HomeDomain/Library/Accounts/Accounts3.sqlite"); }
        }

        /// <summary>
        /// Safari's history before iOS 5, a property list.
        /// </summary>
        public string BrowserHistoryDBFullPath
        {
            get { return GetFullPath("HomeDomain/Library/Safari/History.plist"); }
        }

        public string BrowserHistoryDBFullPath_iOS5
        {
            get { return GetFullPath("HomeDomain/Library/Safari/History.db"); }
        }

        private string GetFullPath(string relativePath)
        {
            return Path.Combine(filePath, relativePath.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
