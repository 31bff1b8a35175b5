using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves records kept in one list on each device (messages, calls, events, blocked numbers,
    /// apps). Each is added to the destination's list and saved on its own when the list saves
    /// items one by one, else the list is saved at the end. A record whose key the destination
    /// has already (looked for with SkipDuplicate, unless the kind always looks) is skipped as a
    /// duplicate.
    /// </summary>
    public abstract class RecordsTransferTask : ContentTransferTask
    {
        /// <summary>
        /// The keys of the destination's records, while they are moved.
        /// </summary>
        protected HashSet<string> destKeys;

        protected RecordsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {
        }

        /// <summary>
        /// The device's list of the kind.
        /// </summary>
        protected abstract ICollection ListOf(IMobileDevice device);

        /// <summary>
        /// What two equal records share.
        /// </summary>
        protected abstract string KeyOf(object item);

        /// <summary>
        /// The record added to the destination's list for one of the source.
        /// </summary>
        protected abstract IMobileItemSync Add(ICollection destList, object item);

        protected virtual bool FindsDuplicates
        {
            get { return SkipDuplicate; }
        }

        /// <summary>
        /// Whether the content's size is the size of the source manager's database.
        /// </summary>
        protected virtual bool SizedByDB
        {
            get { return true; }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = ListOf(sourceDevice).Count;
            if (this.contentCount > 0 && SizedByDB)
            {
                IMobileResDBSize mobileResDBSize = SourceContentManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = ListOf(destDevice).Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = ListOf(sourceDevice);
            }
            this.transferCount = transferItems.Count;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            ICollection destList = ListOf(destDevice);
            bool singleSave = (((IMobileSync)destList).SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(DestContentManager);
            try
            {
                destKeys = new HashSet<string>();
                if (FindsDuplicates)
                {
                    foreach (object it in destList)
                    {
                        destKeys.Add(KeyOf(it));
                    }
                }
                foreach (object item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (destKeys.Contains(KeyOf(item)))
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    IMobileItemSync record = Add(destList, item);
                    if (singleSave)
                    {
                        curTask = record.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the list below: the record counts as done now.
                        OnSaveItemCompleted(record, new SyncItemCompletedEventArgs(null, record, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
                    }
                }

                if (!singleSave && !IsCancelled && !inTransaction && CanBatchSave((IMobileSync)destList))
                {
                    curTask = IMobileSyncHelper.Save((IMobileWriteSync)destList);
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
                    ((IDataItemList)destList).RejectChanges();
                }
            }
            return res;
        }
    }
}
