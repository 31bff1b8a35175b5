using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the blocked numbers. A number the destination blocks already is skipped as a
    /// duplicate. Each number is saved on its own when the destination saves them one by one,
    /// else the list is saved at the end.
    /// </summary>
    public class BlockedListTransferTask : ContentTransferTask
    {
        public BlockedListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.BlockedList, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_BLOCKEDLIST", "Blocked List");
            this.sourceReadSync = sourceDevice.CallManager.BlockedList;
        }

        public BlockedListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.CallManager.BlockedList.Count;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.CallManager.BlockedList.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.CallManager.BlockedList;
            }
            this.transferCount = transferItems.Count;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            IBlockedCallList destList = destDevice.CallManager.BlockedList;
            bool singleSave = (destList.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(destDevice.CallManager);
            try
            {
                Dictionary<string, IBlockedCallItem> blocked = new Dictionary<string, IBlockedCallItem>();
                foreach (IBlockedCallItem it in destList)
                {
                    blocked[it.Number ?? string.Empty] = it;
                }
                foreach (IBlockedCallItem item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (blocked.ContainsKey(item.Number ?? string.Empty))
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    IBlockedCallItem number = destList.Add(item.Number, item.UnCanonNumber);
                    blocked[item.Number ?? string.Empty] = number;
                    if (singleSave)
                    {
                        curTask = number.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the list below: the item counts as done now.
                        OnSaveItemCompleted(number, new SyncItemCompletedEventArgs(null, number, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
                    }
                }

                if (!singleSave && !IsCancelled && !inTransaction && CanBatchSave(destList))
                {
                    curTask = IMobileSyncHelper.Save(destList);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                }
            }
            finally
            {
                res &= Commit(trans, 0);
                if (!res)
                {
                    destList.RejectChanges();
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.CallManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.CallManager; }
        }
    }
}
