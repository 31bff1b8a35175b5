/*
 * Holds a manager's browser history entries, gives new entries increasing ids and reloads the list
 * through a BrowserHistoryLoadDBTask. Load wraps OnLoadWorker in an AsyncTask and starts it. Under
 * the list's SyncRoot lock, the worker clears the list, runs the database task, accepts changes
 * and sets syncState to LoadDone or Error. maxId follows the largest id that OnAddItem sees, so
 * Add can hand out the next one.
 */
using ZALRELIN.Device.Base;
using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    internal partial class BrowserHistoryList : DataItemList<BrowserHistory, IBrowserHistory>, IBrowserHistoryList
    {
        BrowserHistoryManager owner;

        SyncState syncState = SyncState.Unloaded;
        private int maxId = 0;
        internal BrowserHistoryList(BrowserHistoryManager owner)
        {
            this.owner = owner;
        }
        internal void Reset()
        {
            this.syncState = SyncState.Unloaded;
            this.ListClear();
        }

        protected override void OnAddItem(BrowserHistory item)
        {
            base.OnAddItem(item);

            // Example: after entries with ids 4 and 9 are added, maxId is 9 and the next Add
            // assigns 10.
            if (item.Id > this.maxId)
            {
                this.maxId = item.Id;
            }

        }
        #region IBrowserHistoryList

        public IBrowserHistory Add(string title, string url, DateTime visitTime)
        {
            BrowserHistory bookmark = new BrowserHistory(owner, title, url, visitTime);
            this.Add(bookmark);
            // The id is assigned after the entry is added. The pre-increment leaves maxId equal to
            // the new id, so the next Add goes one higher.
            bookmark.Id = ++this.maxId;
            return bookmark;
        }

        /// <summary>
        /// Linear scan that returns the first entry with the id, or null.
        /// </summary>
        public IBrowserHistory Find(int id)
        {
            foreach (BrowserHistory item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
        #region IMobileListSync

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetLoadTask(completed, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(OnLoadWorker, null, completed, userState);
        }

        private bool OnLoadWorker(AsyncTask task, object userState)
        {
            lock (this.SyncRoot)
            {
                this.syncState = SyncState.Loading;
                this.ListClear();
                BrowserHistoryLoadDBTask dbTask = new BrowserHistoryLoadDBTask(owner, SyncLoadKind.All, null, null);
                // The load task gets whatever progress weight this task has left.
                bool success = task.ExecuteTask(dbTask, null, default(TaskStep), task.RemainWeight);

                // Changes are accepted whether or not the load succeeded; only success raises the
                // version and sets LoadDone.
                this.AcceptChanges();
                if (success)
                {
                    this.IncVersion();
                    this.syncState = SyncState.LoadDone;
                }
                else
                {
                    this.syncState = SyncState.Error;
                }
                return success;
            }
        }
        #endregion
        #region IMobileWriteSync

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);

        }
        #endregion
        #region IMobileSync
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Load | MobileSyncMethods.WriteBack;
            }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
            internal set { this.syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Add;
            }
        }
        #endregion
    }
}
