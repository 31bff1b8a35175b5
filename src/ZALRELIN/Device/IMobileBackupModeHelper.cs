namespace ZALRELIN.Device
{
    /// <summary>
    /// A backup-based load: enter backup mode, start the loads that read the backup, then run the
    /// backup task.
    /// </summary>
    public static class IMobileBackupModeHelper
    {
        public static bool EnterBackupMode(IMobileBackupMode mode)
        {
            IMobileBackupManager manager = mode.BackupManager;
            return manager != null && (manager.InBackupMode || manager.EnterBackupMode());
        }

        /// <summary>
        /// commit: the backup is made; otherwise backup mode is left without one.
        /// </summary>
        public static IAsyncTask GetBackupTask(IMobileBackupMode mode, bool commit)
        {
            IMobileBackupManager manager = mode.BackupManager;
            return manager != null ? manager.GetBackupTask(commit, null, null) : null;
        }
    }
}
