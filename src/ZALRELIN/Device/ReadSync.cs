namespace ZALRELIN.Device
{
    /// <summary>
    /// A manager that loads its data in a task of its own: Load runs OnLoad, which the manager
    /// writes, and syncState tells how far the loading got.
    /// </summary>
    public abstract class ReadSync
    {
        protected SyncState syncState = SyncState.Uninitialized;

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(OnLoad, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The loading, on the task's thread; its result is the task's success.
        /// </summary>
        protected abstract bool OnLoad(AsyncTask task, object userState);
    }
}
