/*
 * Runs a backup that always adds ForceFullBackup to its options. Every file check is accepted, and
 * OnCheckIncBackupFile returns true for every record.
 */
using ZALRELIN.Common.Data;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class FullBackupTask : BackupTask
    {
        public FullBackupTask(AMDevice device, IMutableDirectoryInfo storage, AppleBackupOptions options, SyncCompletedHandler completed, object userState)
            : base(device, storage, options | AppleBackupOptions.ForceFullBackup, completed, userState)
        {

        }

        /// <summary>
        /// Wraps the path in a MutableDirectoryInfo used as the storage folder.
        /// </summary>
        public FullBackupTask(AMDevice device, string path, AppleBackupOptions options, SyncCompletedHandler completed, object userState)
            : this(device, new MutableDirectoryInfo(path), options | AppleBackupOptions.ForceFullBackup, completed, userState)
        {
        }

        protected override void OnCheckBackupFile(BackupFileEventArgs e)
        {
            e.UseFile = true;
        }

        protected override bool OnCheckIncBackupFile(MBFileRecord fileRecord)
        {
            return true;
        }
    }
}
