using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iPhone seen through its iCloud backup: the iOS version it runs and the folder the
    /// backup was downloaded to, which the managers read.
    /// </summary>
    class iCloudBackupAndSyncDevice
    {
        private readonly BackupFileInfo backupDirectoryInfo;
        private readonly Version version;

        public iCloudBackupAndSyncDevice(BackupFileInfo backupDirectoryInfo, Version version)
        {
            this.backupDirectoryInfo = backupDirectoryInfo;
            this.version = version;
        }

        public BackupFileInfo BackupDirectoryInfo
        {
            get { return backupDirectoryInfo; }
        }

        public Version Version
        {
            get { return version; }
        }
    }
}
