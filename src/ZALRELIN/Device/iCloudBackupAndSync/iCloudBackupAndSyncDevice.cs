using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iPhone seen through its iCloud data: the iOS version it runs, the folder its backup was
    /// downloaded to, and the managers that hold what is read from the backup, the web service and
    /// the native sync library's downloads.
    /// </summary>
    class iCloudBackupAndSyncDevice
    {
        private readonly BackupFileInfo backupDirectoryInfo;
        private readonly Version version;

        public iCloudBackupAndSyncDevice(BackupFileInfo backupDirectoryInfo, Version version)
        {
            this.backupDirectoryInfo = backupDirectoryInfo;
            this.version = version;
            backupDirectoryInfo.Device = this;
            ContactManager = new ContactManager(this);
            CalendarManager = new CalendarManager(this);
            ReminderManager = new ReminderManager(this);
            NoteFolders = new NoteFolderList(this);
            PhotoManager = new PhotoManager(this);
            BookmarkManager = new BookmarkManager(this);
            BrowserHistoryManager = new BrowserHistoryManager(this);
            DocumentManager = new DocumentManager(this);
        }

        public BackupFileInfo BackupDirectoryInfo
        {
            get { return backupDirectoryInfo; }
        }

        public Version Version
        {
            get { return version; }
        }

        public ContactManager ContactManager { get; private set; }

        public CalendarManager CalendarManager { get; private set; }

        public ReminderManager ReminderManager { get; private set; }

        public NoteFolderList NoteFolders { get; private set; }

        public PhotoManager PhotoManager { get; private set; }

        public BookmarkManager BookmarkManager { get; private set; }

        public BrowserHistoryManager BrowserHistoryManager { get; private set; }

        public DocumentManager DocumentManager { get; private set; }
    }
}
