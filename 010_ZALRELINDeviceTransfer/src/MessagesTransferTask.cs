using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the text messages, read from the source's flat list of all messages. Each is saved on
    /// its own when the destination saves messages one by one, else the list is saved at the end.
    /// </summary>
    public class MessagesTransferTask : ContentTransferTask
    {
        public MessagesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Messages, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_SMS", "Messages");
            this.sourceReadSync = sourceDevice.SmsManager.AllSms;
        }

        public MessagesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.SmsManager.AllSms.Count;
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.SmsManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.SmsManager.AllSms.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.SmsManager.AllSms;
            }
            this.transferCount = transferItems.Count;
        }

        /// <summary>
        /// Two messages are the same when number, time and text match.
        /// </summary>
        private static string MakeSkipDuplicateDictKey(ISmsItem item)
        {
            return item.Number + "_" + item.Time.Ticks + "_" + item.Body;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            ISmsItemList destList = destDevice.SmsManager.AllSms;
            bool singleSave = (destList.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(destDevice.SmsManager);
            try
            {
                Dictionary<string, ISmsItem> skipDuplicateDict = new Dictionary<string, ISmsItem>();
                if (SkipDuplicate)
                {
                    foreach (ISmsItem it in destList)
                    {
                        skipDuplicateDict[MakeSkipDuplicateDictKey(it)] = it;
                    }
                }
                foreach (ISmsItem item in transferItems)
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

                    ISmsItem sms = destList.Add(item.SmsType, item.Number, item.Body);
                    IMobileAssignable assignable = sms as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    else
                    {
                        sms.Subject = item.Subject;
                        sms.Time = item.Time;
                        sms.SendState = item.SendState;
                        sms.Locked = item.Locked;
                        sms.Read = item.Read;
                    }

                    if (singleSave)
                    {
                        curTask = sms.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the list below: the item counts as done now.
                        OnSaveItemCompleted(sms, new SyncItemCompletedEventArgs(null, sms, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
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
            get { return sourceDevice.SmsManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.SmsManager; }
        }
    }
}
