using System;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's backup as a transfer takes it (IMobileBackupMode): entering backup mode starts
    /// a backup into the device's BackupFolder, the loads that read the backup wait for it, and
    /// the backup task ends it, or stops it without a commit.
    /// </summary>
    internal class IOSBackupManager : IMobileBackupManager
    {
        private readonly IOSDevice device;
        private AsyncTask backup;

        public IOSBackupManager(IOSDevice device)
        {
            this.device = device;
        }

        public event EventHandler EnteredBackupMode;
        public event EventHandler LeavedBackupMode;

        public bool InBackupMode
        {
            get { return this.backup != null; }
        }

        public bool EnterBackupMode()
        {
            lock (this)
            {
                if (this.backup != null)
                {
                    return true;
                }
                this.backup = new BackupTask(this.device.BaseDevice, this.device.BackupFolder, default(AppleBackupOptions), null, null);
                this.backup.Start();
            }
            EventHandler entered = this.EnteredBackupMode;
            if (entered != null)
            {
                entered(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Without waitdone the running backup is stopped.
        /// </summary>
        public bool LeaveBackupMode(bool waitdone)
        {
            AsyncTask running = this.backup;
            if (running == null)
            {
                return true;
            }
            if (!waitdone)
            {
                running.Cancel();
            }
            bool done = running.WaitDone();
            this.backup = null;
            EventHandler leaved = this.LeavedBackupMode;
            if (leaved != null)
            {
                leaved(this, EventArgs.Empty);
            }
            return done;
        }

        public IAsyncTask GetBackupTask(bool commit, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Backup", delegate(AsyncTask task)
            {
                // The running backup becomes this task's child, which passes its progress on.
                AsyncTask running = this.backup;
                return (!commit || running == null || task.ExecuteTask(running, 1)) & this.LeaveBackupMode(commit);
            }, completed, userState);
        }

        /// <summary>
        /// A load of the backup waits for the backup being made, when there is one.
        /// </summary>
        internal void Wait(AsyncTask task)
        {
            AsyncTask running = this.backup;
            if (running != null)
            {
                task.WaitTaskDone(running);
            }
        }
    }
}
