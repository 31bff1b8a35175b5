using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    internal partial class BrowserHistoryList
    {
        /// <summary>
        /// Writes the added, changed and deleted visits into the backup's history file (the one
        /// GetLocalDBPath names, built when missing), reporting each through itemCompleted, and
        /// then accepts them.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = new AsyncTask((t, state) => OnSaveWorker(itemCompleted, userState), null, allCompleted, userState);
            task.Start();
            return task;
        }

        private bool OnSaveWorker(SyncItemCompletedHandler handler, object userState)
        {
            iCloudBackupAndSyncDevice device = owner.Device;
            lock (this.SyncRoot)
            {
                this.syncState = SyncState.Saving;
                string dbPath = BrowserHistoryDownloadDBTask.GetLocalDBPath(device);
                using (IBrowserHistoryDB db = BrowserHistoryDBParseTask.GetBrowserHistoryDB(dbPath, device.Version, true))
                {
                    db.BeginUpdate();
                    foreach (BrowserHistory item in this.GetChanges())
                    {
                        SyncItemAction action = item.ItemState == DataItemState.Added ? SyncItemAction.Add
                            : item.ItemState == DataItemState.Deleted ? SyncItemAction.Remove : SyncItemAction.Saving;
                        db.UpdateItem(item);
                        if (handler != null)
                        {
                            handler(this, new SyncItemCompletedEventArgs(userState, item, SyncResult.Success, 0, null, action));
                        }
                    }
                    db.EndUpdate();
                }
                this.AcceptChanges();
                this.syncState = SyncState.Loaded;
            }
            return true;
        }
    }
}
