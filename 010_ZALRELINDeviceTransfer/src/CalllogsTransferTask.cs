using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the call log. Each call is saved on its own when the destination saves calls one by
    /// one, else the log is saved at the end.
    /// </summary>
    public class CalllogsTransferTask : ContentTransferTask
    {
        public CalllogsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.CallLogs, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CALLLOG", "Call Logs");
            this.sourceReadSync = sourceDevice.CallManager.CallLog;
        }

        public CalllogsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.CallManager.CallLog.Count;
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.CallManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.CallManager.CallLog.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.CallManager.CallLog;
            }
            this.transferCount = transferItems.Count;
        }

        /// <summary>
        /// Two calls are the same when number and time match.
        /// </summary>
        private static string MakeSkipDuplicateDictKey(ICallItem item)
        {
            return item.Number + "_" + item.Time.Ticks;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            ICallItemList destList = destDevice.CallManager.CallLog;
            bool singleSave = (destList.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(destDevice.CallManager);
            try
            {
                Dictionary<string, ICallItem> skipDuplicateDict = new Dictionary<string, ICallItem>();
                if (SkipDuplicate)
                {
                    foreach (ICallItem it in destList)
                    {
                        skipDuplicateDict[MakeSkipDuplicateDictKey(it)] = it;
                    }
                }
                foreach (ICallItem item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (skipDuplicateDict.ContainsKey(MakeSkipDuplicateDictKey(item)))
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    ICallItem call = destList.Add(item.Number, item.Time, item.Duration, item.CallType);
                    IMobileAssignable assignable = call as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    else
                    {
                        call.ContactName = item.ContactName;
                    }

                    if (singleSave)
                    {
                        curTask = call.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the log below: the item counts as done now.
                        OnSaveItemCompleted(call, new SyncItemCompletedEventArgs(null, call, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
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
