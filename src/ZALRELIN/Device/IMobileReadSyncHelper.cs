namespace ZALRELIN.Device
{
    /// <summary>
    /// Loads that say how to treat what is loaded already (SyncLoadKind): a Normal load of a
    /// resource already loaded reads nothing and gives a task that just completes.
    /// </summary>
    public static class IMobileReadSyncHelper
    {
        public static IAsyncTask Load(this IMobileReadSync sync)
        {
            return Load(sync, SyncLoadKind.Normal, null, null);
        }

        public static IAsyncTask Load(this IMobileReadSync sync, SyncLoadKind loadKind)
        {
            return Load(sync, loadKind, null, null);
        }

        public static IAsyncTask Load(this IMobileReadSync sync, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
        {
            if (IsLoaded(sync, loadKind))
                return Loaded(completed, userState);
            return sync.Load(completed, userState);
        }

        public static IAsyncTask Load(this IMobileWayReadSync sync, SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            if (IsLoaded(sync, loadKind))
                return Loaded(completed, userState);
            return sync.Load(loadWay, completed, userState);
        }

        private static bool IsLoaded(IMobileSync sync, SyncLoadKind loadKind)
        {
            return loadKind == SyncLoadKind.Normal && sync.SyncState == SyncState.Loaded;
        }

        /// <summary>
        /// A running task that completes at once, as the device's loads are returned running.
        /// </summary>
        private static IAsyncTask Loaded(SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Loaded", delegate(AsyncTask task) { return true; }, completed, userState).Start(ExpectTaskState.Running);
        }
    }
}
