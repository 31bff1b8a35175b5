using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the files kept in apps' sandboxes (app photos, videos and documents, as chosen by
    /// the content type) into the same apps on the destination, one item task per file. Only apps
    /// installed on the destination take files.
    /// </summary>
    public class AppDocumentTransferTask : FileContentTransferTask
    {
        public AppDocumentTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferApps,
            TransferContentType transferTypes, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferApps, transferTypes & TransferContentType.AllAppFiles, options, completed, userState)
        {
            this.Name = ML.GetText("INF_TranferAppDocuments", "App Documents");
        }

        /// <summary>
        /// By default the files of an app go only to the same app on the destination.
        /// </summary>
        protected virtual bool IsNeedTransferApp(IAppDocumentItem appItem)
        {
            return destDevice.AppDocumentManager.Apps.Find(appItem.AppId) != null;
        }

        /// <summary>
        /// Photos go with AppPhotos, videos with AppVideos, any other file with AppDocuments.
        /// </summary>
        protected virtual bool IsNeedTransferFile(IAppDocumentFile docfile)
        {
            TransferContentType kind = TransferContentType.AppDocuments;
            if ((docfile.MediaType & MediaType.Image) == MediaType.Image)
                kind = TransferContentType.AppPhotos;
            else if ((docfile.MediaType & MediaType.Video) == MediaType.Video)
                kind = TransferContentType.AppVideos;
            return (this.ContentType & kind) == kind;
        }

        private IEnumerable Apps
        {
            get { return this.transferItems != null ? this.transferItems : sourceDevice.AppDocumentManager.Apps; }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            long size = 0;
            foreach (IAppDocumentItem app in sourceDevice.AppDocumentManager.Apps)
            {
                if (IsNeedTransferApp(app))
                {
                    foreach (IAppDocumentFile file in app.Documents)
                    {
                        if (IsNeedTransferFile(file))
                        {
                            count++;
                            size += file.Size;
                        }
                    }
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            foreach (IAppDocumentItem app in destDevice.AppDocumentManager.Apps)
                count += app.Documents.Count;
            this.destExitCount = count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            this.Tasks.Clear();
            long size = 0;
            foreach (IAppDocumentItem app in Apps)
            {
                if (!IsNeedTransferApp(app))
                    continue;
                foreach (IAppDocumentFile file in app.Documents)
                {
                    if (IsNeedTransferFile(file))
                    {
                        this.Tasks.Add(new AppDocumentFileTransferTask(sourceDevice, destDevice, file, this.options));
                        size += file.Size;
                    }
                }
            }
            this.transferCount = this.Tasks.Count;
            this.transferSize = size;
        }

        /// <summary>
        /// Each file goes into its app on the destination, which is added when it has none yet.
        /// In a transaction the uploads only start here and end with the commit.
        /// </summary>
        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            IAppDocumentManager destManager = destDevice.AppDocumentManager;
            MobileSyncMethods methods = destManager.Apps.SupportSyncMethods;

            Transaction trans = BeginTransaction(destManager);
            try
            {
                foreach (AppDocumentFileTransferTask task in this.Tasks)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                        return false;

                    IAppDocumentItem sourceApp = task.SourceFile.Owner;
                    IAppDocumentItem destApp = destManager.Apps.Find(sourceApp.AppId);
                    if (destApp == null)
                        destApp = destManager.Apps.Add(sourceApp.AppId, sourceApp.AppName, sourceApp.SandBoxName);
                    bool ok = task.Transfer(destApp, inTransaction);
                    if (!inTransaction)
                        result &= ok;
                }

                // Saved in one batch when the destination saves its apps only so, unless a merger
                // of app-document tasks does that save for all of them.
                if (!IsCancelled && !inTransaction && (methods & (MobileSyncMethods.SingleSave | MobileSyncMethods.BatchSave)) == MobileSyncMethods.BatchSave
                    && CanBatchSave(destManager.Apps))
                {
                    curTask = IMobileSyncHelper.Save(destManager.Apps);
                    if (curTask != null)
                    {
                        result &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                    this.FireChildTasksCompleted(result);
                }
            }
            finally
            {
                result &= Commit(trans, 0);
                if (!result)
                    destManager.Apps.RejectChanges();
            }
            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.AppDocumentManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.AppDocumentManager; }
        }
    }
}
