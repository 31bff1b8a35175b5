/*
 * Copies browser history entries from one device to another inside a transaction on the
 * destination history manager, and every entry counts toward progress. Transfer walks the selected
 * entries and reuses an identical destination entry (same title, url and visit time) unless the
 * destination is being cleared. Otherwise it adds a new entry, copies its fields and thumbnail,
 * and saves it at once when the destination supports adding single items. Destinations that
 * support partial replacement but not adding are saved in one batch at the end.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

using ZALRELIN.Common;
namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// BrowserHistory Transfer Task
    /// </summary>
    public class BrowserHistoryTransferTask : ContentTransferTask
    {
        public BrowserHistoryTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.BrowserHistory,
            options, completed, userState)
        {
            this.sourceReadSync = sourceDevice.BrowserHistoryManager.Histories;
            this.sourceStatSync = sourceDevice.BrowserHistoryManager.Histories as IMobileStatistics;
        }

        public BrowserHistoryTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        #region ISyncTaskEvents Members

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            // contentCount is the full source history count, with no filtering.
            this.contentCount = sourceDevice.BrowserHistoryManager.Histories.Count;
            base.OnLoadContent(sender, e);
        }
        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.BrowserHistoryManager.Histories.Count;
            base.OnPrepareSave(sender, e);
        }

        #endregion

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.BrowserHistoryManager.Histories;
            }
            // Every selected entry counts; with no selection this is the whole source history.
            int count = 0;
            foreach (IBrowserHistory item in transferItems)
            {
                count++;
            }
            this.transferCount = count;
        }

        protected override bool Transfer()
        {
            bool res = true;

            Step = ContentTransferStep.Start;

            IBrowserHistoryManager souManager = sourceDevice.BrowserHistoryManager;
            IBrowserHistoryManager destManager = destDevice.BrowserHistoryManager;

            bool supportSmartSync = (((IMobileSync)destManager.Histories).SupportSyncMethods &
                    MobileSyncMethods.Add) == MobileSyncMethods.Add;

            Transaction trans = BeginTransaction(destManager);
            try
            {
                foreach (IBrowserHistory item in transferItems)
                {
                    IBrowserHistory destItem = null;
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    // When the destination is cleared, no duplicate search is made and every entry
                    // is added.
                    if (!this.ClearDest)
                    {
                        destItem = FindSameHistory(destManager.Histories, item);
                        if (destItem != null)
                        {
                            IMobileAssignable assignable = destItem as IMobileAssignable;
                            if (assignable != null)
                            {
                                assignable.Assign(item);
                            }

                            this.duplicatedCount++;

                            // A reused entry is reported as a completed save, so progress advances
                            // as it does for a transferred entry.
                            this.OnSaveItemCompleted(destItem,
                                new SyncItemCompletedEventArgs(null, destItem, SyncResult.Completed,
                                    0, string.Empty, SyncItemAction.Saving));
                            Loger.Warn(string.Format("Transfer skip duplicate BrowserHistory Title:{0},Url:{1}",
                                destItem.Title, destItem.Url));
                            continue;
                        }
                    }

                    destItem = destManager.Histories.Add(item.Title, item.Url, item.VisitTime);
                    IMobileAssignable destAssignable = destItem as IMobileAssignable;
                    if (destAssignable != null)
                    {
                        destAssignable.Assign(item);
                    }
                    else
                    {
                        // Without Assign only LoadSuccessful is copied; title, url and visit time
                        // were already passed to Add.
                        destItem.LoadSuccessful = item.LoadSuccessful;
                    }

                    this.TransferMediaThumbnail(item, destItem, this.inTransaction);

                    // The per-item save runs at once outside a transaction; inside one the task is
                    // only created and left for the transaction.
                    if (supportSmartSync)
                    {// send to device immediately
                        curTask = destItem.Save(OnSaveItemCompleted, null);
                        if (curTask != null)
                        {
                            if (!inTransaction)
                            {
                                res &= ExecuteTask(curTask, ItemWeight);
                            }
                            this.curTask = null;
                        }
                    }
                }

                // auto save
                if (!IsCancelled && !inTransaction && (((IMobileSync)destManager.Histories).SupportSyncMethods &
                    (MobileSyncMethods.Add | MobileSyncMethods.PartialReplace))
                    == MobileSyncMethods.PartialReplace)
                {
                    // The enclosing condition masks the supported flags with Add|PartialReplace:
                    // flags of PartialReplace alone give PartialReplace and the batch save runs,
                    // while Add|PartialReplace give both and it is skipped, because those entries
                    // were already saved one by one.
                    curTask = destManager.Histories.Save(null/*some provider may need to compelte statistic*/,
                        OnSaveItemCompleted, null);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask);
                        this.curTask = null;
                    }
                }
            }
            finally
            {
                // The commit runs on every exit; a failed commit or any earlier failure discards
                // the pending history changes.
                res &= Commit(trans, 0);
                if (!res)
                {
                    destManager.Histories.RejectChanges();
                }
            }
            return res;
        }

        /// <summary>
        /// Reads the source thumbnail into memory and writes it to the destination only when the
        /// read task exists, succeeds and produced data. Returns false only when the write fails or
        /// an exception is caught and logged.
        /// </summary>
        protected bool TransferMediaThumbnail(IThumbnailMedia sourceMedia, IThumbnailMedia destMedia, bool inTransaction)
        {
            bool result = true;
            if (this.TransferThumbnail)
            {
                // transfer thumbnail
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        StreamConsumer consumer = new StreamConsumer(stream, false);
                        IAsyncTask task = sourceMedia.GetThumbnail(
                            consumer, MobileDeviceTransferTask.TransferThumbnailSize, null, null);
                        if (task != null && ExecuteTask(task, 0) && stream.Length > 0)
                        {
                            stream.Position = 0;
                            StreamProvider srcProvider = new StreamProvider(stream, false);
                            task = destMedia.SetThumbnail(srcProvider, null, null);
                            result = ExecuteTask(task, 0);
                        }
                    }
                }
                catch (Exception x)
                {
                    Loger.Write(x);
                    result = false;
                }
                return result;
            }
            return result;
        }

        #region helper function

        /// <summary>
        /// find the item in items that has the same title, url and visit time as history
        /// </summary>
        /// <param name="items"></param>
        /// <param name="history"></param>
        /// <returns></returns>
        private IBrowserHistory FindSameHistory(IBrowserHistoryList items, IBrowserHistory history)
        {
            // Returns the first entry in list order whose title, url and visit time all equal the
            // given entry's, using exact comparison.
            foreach (IBrowserHistory item in items)
            {
                if (item.Title == history.Title && item.Url == history.Url
                    && item.VisitTime == history.VisitTime)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Both content managers are the devices' history managers.
        /// </summary>
        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.BrowserHistoryManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.BrowserHistoryManager; }
        }
    }
}
