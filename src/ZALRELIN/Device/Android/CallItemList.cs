/*
 * Holds the loaded call history and tracks its sync state through loads, saves and resets. Load
 * asks CallLogOperator for paged call-log responses, and OnLoadCalllogs turns each page into
 * accepted CallItems. Save gathers a save task from every changed item into one MultiIQQueryTask
 * on the owner's session. The state moves to Loading or Saving when an operation starts and to
 * Success or Error from the response handlers. CallManager reads it to decide whether a reload is
 * needed.
 */
using System;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class CallItemList : DataItemList<CallItem, ICallItem>, ICallItemList
    {
        private CallManager owner;
        /// <summary>
        /// None until the first load; CallManager.PrepareSave reloads unless this is Success.
        /// </summary>
        private SyncState syncState = SyncState.None;

        public CallItemList(CallManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Clears the items and forgets any earlier load, so the next SaveWithList prepare loads
        /// again.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.None;
            this.ListClear();
        }

        /// <summary>
        /// Dirty differs from Success, so the next SaveWithList prepare reloads the list.
        /// </summary>
        internal void MarkDirty()
        {
            this.syncState = SyncState.Dirty;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Loads in pages of 50 with no per-page callback.
            return this.Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;

            return CallLogOperator.LoadCallLogs(this.owner.Session, pageSize, this.OnLoadCalllogs, pageCompleted, callback, userState);
        }

        private void OnLoadCalllogs(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // The list is cleared only once the first page arrives, so a failed load keeps the
                // previous items. Loaded items are accepted so they do not count as changes.
                CallLogResponse response = e.GetResponse<CallLogResponse>();
                if (response.IsFirstPage)
                    this.ListClear();
                if (response.items != null)
                {
                    foreach (CallLogNode node in response.items)
                    {
                        CallItem item = new CallItem(this.owner, node);
                        this.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
                this.syncState = SyncState.Success;
            }
            else
            {
                // Any result other than a response marks the load as failed.
                this.syncState = SyncState.Error;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Saving;

            MultiIQQueryTask multitask = new MultiIQQueryTask(this.owner.Session, this.OnSaveItems, allCompleted, userState);
            // Only changed items get tasks, each reporting to callback with the same userState as
            // the batch.
            foreach (CallItem item in this.GetChanges())
            {
                multitask.Add(item.GetSaveTask(callback, userState));
            }
            multitask.Start();
            return multitask;
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            // Any other result leaves the state at Saving.
            if (e.Result == SyncResult.Success)
            {
                this.syncState = SyncState.Success;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Paged | MobileSyncMethods.Whole;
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
                return MobileSyncSupports.Load | MobileSyncSupports.Save;
            }
        }

        /// <summary>
        /// The returned item is the same object now held by the list.
        /// </summary>
        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            CallItem item = new CallItem(this.owner, number, time, duration, calltype);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// 取得通话记录中的项
        /// </summary>
        /// <param name="id">项的Id字段</param>
        /// <returns>找到的项，没找到返回null</returns>
        public new CallItem Find(int id)
        {
            // A linear scan that returns the first item with a matching Id.
            foreach (CallItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// The explicit interface member routes to the typed Find above.
        /// </summary>
        ICallItem ICallItemList.Find(int id)
        {
            return this.Find(id);
        }
    }
}
