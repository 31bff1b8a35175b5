/*
 * Keeps a local copy of the phone's blocked numbers, loaded from the device in pages and sent back
 * item by item. Load sets the state to Loading and passes OnLoadCalllogs to BlockedNumberOperator,
 * which calls it for each response page. Save gathers the save tasks of changed items into one
 * MultiIQQueryTask on the owner's session, and OnSaveItems runs once that batch finishes. Both
 * paths write the same syncState field.
 */
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.IO;


namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's blocked-number list. Every save that succeeds also writes a copy to the storage
    /// card.
    /// </summary>
    class BlockedCallList : DataItemList<BlockedCallItem, IBlockedCallItem>, IBlockedCallList
    {
        /// <summary>
        /// Supplies the Session used for device requests and the Device whose file manager and
        /// storage-card root receive the copy.
        /// </summary>
        private CallManager owner;
        private SyncState syncState;

        public BlockedCallList(CallManager callManager)
        {
            this.owner = callManager;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // Only paged loading is reported. The two-argument Load still pages, using the
                // default size.
                return MobileSyncMethods.Paged;
            }
        }

        public ZALRELIN.Device.SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
            internal set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Load | MobileSyncSupports.Save;
            }
        }

        public IBlockedCallItem Add(string number, string unCanonNumber)
        {
            BlockedCallItem item = new BlockedCallItem(number, unCanonNumber);
            // Unlike loaded entries, AcceptChanges is not called here, so the new entry can be
            // picked up by GetChanges on the next Save.
            this.Add(item);
            return item;
        }

        public IBlockedCallItem Find(int id)
        {
            foreach (IBlockedCallItem item in this)
            {
                // A linear scan: the first item with a matching Id is returned, and null when none
                // matches.
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return this.Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;

            // The list reloads in pages of 50 by default.
            return BlockedNumberOperator.LoadBlockedNumbers(this.owner.Session, pageSize, this.OnLoadCalllogs, pageCompleted, callback, userState);
        }

        private void OnLoadCalllogs(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                BlockedNumberResponse response = e.GetResponse<BlockedNumberResponse>();
                // Clearing only on the first page lets later pages append to it. A failed response
                // never reaches this point, so the current items stay.
                if (response.IsFirstPage)
                    this.ListClear();
                if (response.items != null)
                {
                    foreach (BlockedNumberItem node in response.items)
                    {
                        // Loaded entries keep the two numbers and the phone's id.
                        BlockedCallItem item = new BlockedCallItem(node.originalnumber, node.enumber);
                        item.Id = node.id;
                        this.ListAdd(item);
                        // Accepting each loaded item keeps it out of GetChanges, so a following
                        // Save does not send it back to the phone.
                        item.AcceptChanges();
                    }
                }
                this.syncState = SyncState.Success;
            }
            else
            {
                // Items already added from earlier pages are left in place.
                this.syncState = SyncState.Error;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Saving;

            MultiIQQueryTask multitask = new MultiIQQueryTask(this.owner.Session, this.OnSaveItems, allCompleted, userState);
            // Only changed items join the batch. With no changes, the multitask is started with no
            // subtasks.
            foreach (BlockedCallItem item in this.GetChanges())
            {
                multitask.Add(item.GetSaveTask(callback, userState));
            }
            multitask.Start();
            return multitask;
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            // On any other result the state is left as it is, which is Saving, and no copy is
            // written.
            if (e.Result == Device.SyncResult.Success)
            {
                this.syncState = SyncState.Success;
                // The storage-card copy is written on a separate task once the device requests
                // have succeeded, from the records the list then holds.
                new AsyncTask(delegate(AsyncTask s, object state) {
                    BlockedCallContent content = new BlockedCallContent();
                    content.items = GetRecords<BlockedCallItemRecord>();
                    owner.Device.FileManager.SavePList(BlockedListFilePath, content);
                    return true;
                }, null).Start();
            }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Passes null for the per-item callback.
            return this.Save(completed, null, userState);
        }

        /// <summary>
        /// The copy lives at the root of the storage card, in BlockedNumbers.list.
        /// </summary>
        private string BlockedListFilePath
        {
            get
            {
                return UnixPath.Combine(this.owner.Device.SDCardRootTransfer, "BlockedNumbers.list");
            }
        }
    }
}
