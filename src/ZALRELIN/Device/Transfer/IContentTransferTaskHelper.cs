namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The short forms of IContentTransferTask's calls: no completion handler, and the checks and
    /// the preparation made before all tasks run.
    /// </summary>
    public static class IContentTransferTaskHelper
    {
        public static IAsyncTask CheckLoad(this IContentTransferTask task, ExpectTaskState expectState)
        {
            return task.CheckLoad(expectState, true, null, null);
        }

        public static IAsyncTask CheckSave(this IContentTransferTask task, ExpectTaskState expectState)
        {
            return task.CheckSave(expectState, true, null, null);
        }

        /// <summary>
        /// A task to run: it is not started.
        /// </summary>
        public static IAsyncTask PrepareSave(this IContentTransferTask task)
        {
            return task.PrepareSave(ExpectTaskState.None, true, null, null);
        }

        public static IAsyncTask LoadContent(this IContentTransferTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            return task.LoadContent(loadKind, loadWay, null, null);
        }

        /// <summary>
        /// Loads the source's content now and waits for it; false when it could not be loaded.
        /// </summary>
        public static bool LoadContent(this IContentTransferTask task)
        {
            return task.LoadContent(SyncLoadKind.Normal, MobileResLoadWay.None, 0);
        }

        public static IAsyncTask LoadCount(this IContentTransferTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            return task.LoadCount(loadKind, loadWay, null, null);
        }

        public static IAsyncTask LoadDestContent(this IContentTransferTask task, SyncLoadKind loadKind, MobileResLoadWay loadWays)
        {
            return task.LoadDestContent(loadKind, loadWays, null, null);
        }
    }
}
