using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the list of the source's apps (id, name, version) into the destination's app list,
    /// for the user to install them there. An app the list has already is skipped as a duplicate.
    /// </summary>
    public class AppListTransferTask : ContentTransferTask
    {
        public AppListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.AppList, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_APPLIST", "App List");
            this.sourceReadSync = sourceDevice.AppListManager.AppList;
        }

        public AppListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.AppListManager.AppList.Count;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.AppListManager.AppList.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.AppListManager.AppList;
            }
            this.transferCount = transferItems.Count;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            IAppListItemList destList = destDevice.AppListManager.AppList;
            bool singleSave = (destList.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(destDevice.AppListManager);
            try
            {
                foreach (IAppListItem item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (destList.Find(item.Id) != null)
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    IAppListItem app = destList.Add(item.Id, item.Name, item.Version);
                    if (singleSave)
                    {
                        curTask = app.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the list below: the item counts as done now.
                        OnSaveItemCompleted(app, new SyncItemCompletedEventArgs(null, app, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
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
            get { return sourceDevice.AppListManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.AppListManager; }
        }
    }
}
