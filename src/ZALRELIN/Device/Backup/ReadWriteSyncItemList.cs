namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// A list of data items read and written whole, each on a task of its own: the subclass's
    /// OnLoad and OnSave do the work. The sync state is Loading or Saving while a task runs,
    /// Loaded when it succeeded and Error when it failed.
    /// </summary>
    public abstract class ReadWriteSyncItemList<T, TI> : DataItemList<T, TI>, IMobileSync, IMobileReadSync, IMobileWriteSync, IMobileListSync
        where T : class, TI
        where TI : class
    {
        protected SyncState syncState;

        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return Run("Load", SyncState.Loading, OnLoad, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Run("Save", SyncState.Saving, OnSave, completed, userState);
        }

        /// <summary>
        /// The whole list is written, so itemCompleted is not called.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return Save(allCompleted, userState);
        }

        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected abstract bool OnSave(AsyncTask task, object userState);

        private IAsyncTask Run(string name, SyncState running, System.Func<AsyncTask, object, bool> work, SyncCompletedHandler completed, object userState)
        {
            syncState = running;
            AsyncTask task = AsyncTask.NewTask(name, delegate(AsyncTask t, object state)
            {
                bool ok = false;
                try
                {
                    ok = work(t, state);
                }
                finally
                {
                    syncState = ok ? SyncState.Loaded : SyncState.Error;
                }
                return ok;
            }, userState, completed, userState);
            task.Start();
            return task;
        }
    }
}
