/*
 * Transfers one application's data entries to the matching app on the destination device. Transfer
 * loads the source app's Appdatas. For each entry that has a directory and whose source file
 * exists, it adds an entry with the same directory, path and storage medium to the destination app
 * and uploads it through Put. Finally it saves the destination app's data list. Each upload's
 * completion raises this task's completed event, and inside a transaction upload progress is
 * forwarded as step progress.
 */
using System.IO;
using System;
namespace ZALRELIN.Device.Transfer
{
    public class AppDataItemTransferTask : ContentItemTransferTask
    {
        public AppDataItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IAppDataAppItem sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.AppData, options)
        {
            this.Name = sourceItem.DisplayName;
        }


        /// <summary>
        /// The caller supplies destAppItem, which is found by package name on the destination;
        /// inTransaction decides whether the final save is executed here.
        /// </summary>
        public bool Transfer(bool inTransaction, IAppDataAppItem destAppItem)
        {
            this.StartWorking();

            bool result = true;
            IAppDataAppItem appItem = this.SourceApp;

            ZALRELIN.Common.Loger.WriteLine("Transfer foreeach App Data");
            // The source data list must load successfully before any entry is copied.
            this.curTask = IMobileReadSyncHelper.Load(appItem.Appdatas, SyncLoadKind.Normal);
            if (this.ExecuteTask(this.curTask))
            {
                ZALRELIN.Common.Loger.WriteLine(string.Format("appItem.AppDataList.Count: {0}", appItem.Appdatas.Count));
                foreach (IAppDataItem item in appItem.Appdatas)
                {
                    if (!string.IsNullOrEmpty(item.Directory))
                    {
                        DeviceFileProvider provider = new DeviceFileProvider(item, false);
                        // Entries whose source file is missing are skipped silently and do not
                        // change result.
                        if (provider.Exists)
                        {
                            IAppDataItem newItem = destAppItem.Appdatas.Add(item.Directory, item.Path, item.StoreMedium);
                            curTask = newItem.Put(provider, this.OnTransferCompleted, null);
                            if (this.curTask != null)
                            {
                                if (inTransaction)
                                {
                                    // Progress events are forwarded only inside a transaction.
                                    this.curTask.ProgressChanged += this.OnUploadProgress;
                                }
                                result &= this.ExecuteTask(this.curTask, 1.0);
                            }
                            this.curTask = null;
                        }
                    }
                }
            }
            else
            {
                // A load failure marks the result false, but the destination list is still saved
                // below.
                result = false;
            }

            this.curTask = IMobileSyncHelper.Save(destAppItem.Appdatas);
            if (this.curTask != null)
            {
                // Outside a transaction the save runs with weight 0; inside one the returned task
                // is dropped here.
                if (!inTransaction)
                {
                    result &= this.ExecuteTask(this.curTask, 0);
                }
                this.curTask = null;
            }
            return result;
        }

        private void OnUploadProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.ReportStepProgress(e);
        }


        /// <summary>
        /// Forwards each upload's completion as this task's own completed event.
        /// </summary>
        private void OnTransferCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.FireCompleted(e);
        }


        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.AppManager;
            }
        }
        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.AppManager;
            }
        }


        /// <summary>
        /// Casts the base sourceItem, which the constructor receives as an IAppDataAppItem.
        /// </summary>
        public IAppDataAppItem SourceApp
        {
            get
            {
                return (IAppDataAppItem)this.sourceItem;
            }
        }

        public IAppDataAppItem DestApp
        {
            get
            {
                return (IAppDataAppItem)this.destItem;
            }
            set { this.destItem = value; }
        }
    }
}
