using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Restore mode: while data is written into the phone the app is kept up on every heartbeat
    /// (AndroidDevice). The restore task ends it: it commits the saves queued in the file manager's
    /// transaction, or drops them, and leaves restore mode.
    /// </summary>
    internal class RestoreManager : IMobileRestoreManager
    {
        private readonly AndroidDevice device;
        private volatile bool inRestoreMode;

        public RestoreManager(AndroidDevice device)
        {
            this.device = device;
        }

        public event EventHandler EnteredRestoreMode;

        public event EventHandler LeavedRestoreMode;

        public bool InRestoreMode
        {
            get { return inRestoreMode; }
        }

        public bool EnterRestoreMode()
        {
            if (!inRestoreMode)
            {
                inRestoreMode = true;
                Raise(EnteredRestoreMode);
            }
            return true;
        }

        /// <summary>
        /// waitdone waits for the saves still queued to be committed first.
        /// </summary>
        public bool LeaveRestoreMode(bool waitdone)
        {
            if (waitdone && device.FileManager.InTransaction)
                device.FileManager.Commit(device.FileManager.BatchCount, null, null).WaitDone();
            if (inRestoreMode)
            {
                inRestoreMode = false;
                Raise(LeavedRestoreMode);
            }
            return true;
        }

        public IAsyncTask GetRestoreTask(bool commit, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Restore", delegate(AsyncTask task)
            {
                bool ok = true;
                if (device.FileManager.InTransaction)
                {
                    if (commit)
                        ok = task.ExecuteTask(device.FileManager.Commit(device.FileManager.BatchCount, null, null));
                    else
                        device.FileManager.Rollback();
                }
                return LeaveRestoreMode(false) && ok;
            }, completed, userState);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
