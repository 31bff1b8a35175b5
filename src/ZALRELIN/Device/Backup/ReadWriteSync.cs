namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// A resource read and written whole, each on a task of its own: the subclass's OnLoad and
    /// OnSave do the work. SyncState is Loading or Saving while a task runs, Loaded when it
    /// succeeded and Error when it failed.
    /// </summary>
    public abstract class ReadWriteSync : IMobileSync, IMobileReadSync, IMobileWriteSync, IMobileListSync, IMobilePrepareSaveSync
    {
        public SyncState SyncState { get; set; }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public virtual MobileSyncSupports SyncSupports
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
        /// The whole resource is written, so itemCompleted is not called.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return Save(allCompleted, userState);
        }

        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected abstract bool OnSave(AsyncTask task, object userState);

        /// <summary>
        /// Nothing is removed from the phone here: the next save writes the resource whole.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(true, callback, userState);
        }

        /// <summary>
        /// A save that keeps what the phone has loads it first, unless it is loaded.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            if (purpose == PurposeOfPrepareSave.Clear || SyncState == SyncState.Loaded)
                return new DummyAsyncTask(true, completed, userState);
            return Load(completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        private IAsyncTask Run(string name, SyncState running, System.Func<AsyncTask, object, bool> work, SyncCompletedHandler completed, object userState)
        {
            SyncState = running;
            AsyncTask task = AsyncTask.NewTask(name, delegate(AsyncTask t, object state)
            {
                bool ok = false;
                try
                {
                    ok = work(t, state);
                }
                finally
                {
                    SyncState = ok ? SyncState.Loaded : SyncState.Error;
                }
                return ok;
            }, userState, completed, userState);
            task.Start();
            return task;
        }
    }
}
