/*
 * Copies user wallpapers between the wallpaper settings of two devices. InitTasks creates one
 * WallpaperItemTransferTask per source wallpaper of kind MyDocuments and sums their sizes.
 * OnLoadContent counts the same kind for the content totals and tallies every other kind into
 * filterContentCount. Transfer runs the item tasks in order, each adding and uploading its own
 * file. It finishes with a single batch save when the destination supports PartialReplace without
 * Add.
 */
using System.Collections;
using System.Collections.Generic;


using WUL.Localization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Wallpaper setting transfer
    /// </summary>
    public class WallpaperSettingTransfer : FileContentTransferTask, IFilterContentTransferTask
    {
        /// <summary>
        /// Reset at the start of each OnLoadContent, so it reflects only the latest load.
        /// </summary>
        private int filterContentCount = 0;
        public WallpaperSettingTransfer(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Wallpaper,
            options, completed, userState)
        {
            this.sourceReadSync = sourceDevice.Settings.WallpapaperSetting;
            // The as cast leaves sourceStatSync null when the wallpaper setting does not implement
            // IMobileStatistics.
            this.sourceStatSync = sourceDevice.Settings.WallpapaperSetting as IMobileStatistics;
        }

        public WallpaperSettingTransfer(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        #region ISyncTaskEvents Members

        /// <summary>
        /// Only wallpapers of kind MyDocuments get item tasks. transferCount and transferSize are
        /// derived from those tasks alone.
        /// </summary>
        protected override void InitTasks()
        {
            // With no items given, the whole source wallpaper list is used, including kinds that
            // are skipped below.
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.Settings.WallpapaperSetting.Items;
            }

            // Locks the source collection so the task list and the totals are built from one
            // consistent snapshot.
            lock (this.transferItems.SyncRoot)
            {
                // Clearing first means a repeated InitTasks rebuilds the list instead of appending
                // a second copy of each task.
                base.Tasks.Clear();
                long size = 0;
                foreach (IWallpaper item in this.transferItems)
                {
                    if (item.Kind == WallpaperKind.MyDocuments)
                    {
                        WallpaperItemTransferTask itemTask = new WallpaperItemTransferTask(
                            sourceDevice, destDevice, item, options);

                        base.Tasks.Add(itemTask);

                        // With two MyDocuments wallpapers of 100 and 250 bytes plus one of another
                        // kind, transferCount becomes 2 and transferSize 350.
                        size += item.Size;
                    }
                }
                this.transferCount = base.Tasks.Count;
                this.transferSize = size;
            }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            long size = 0;
            int count = 0;
            filterContentCount = 0;
            foreach (IWallpaper item in sourceDevice.Settings.WallpapaperSetting.Items)
            {
                if (item.Kind == WallpaperKind.MyDocuments)
                {
                    size += item.Size;
                    count++;
                }
                else
                {
                    // Wallpapers of every other kind are counted as filtered out and exposed
                    // through FilterContentCount.
                    filterContentCount++;
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }
        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            // Counts every wallpaper on the destination, not only those of kind MyDocuments.
            this.destExitCount = destDevice.Settings.WallpapaperSetting.Items.Count;
            base.OnPrepareSave(sender, e);
        }

        #endregion

        protected override bool Transfer()
        {
            bool res = true;

            // Read once before the loop and used only for the batch-save check at the end.
            MobileSyncMethods syncMethods = destDevice.Settings.WallpapaperSetting.SupportSyncMethods;

            // No transaction is opened here. The item tasks add and upload each file themselves,
            // and only cancellation is checked between them.
            foreach (WallpaperItemTransferTask tmpTask in this.Tasks)
            {
                if (IsCancelled)
                {
                    // Returning here skips both the batch save and FireChildTasksCompleted.
                    return false;
                }
                // Passing null means no duplicate dictionary is used, though duplicate names are
                // still renamed inside the item task.
                res &= tmpTask.Transfer(this.inTransaction, null, ref this.duplicatedCount);
            }

            // auto save
            if (!IsCancelled && !inTransaction && (syncMethods & (MobileSyncMethods.Add
                | MobileSyncMethods.PartialReplace)) == MobileSyncMethods.PartialReplace)
            {
                // Runs only outside a transaction and when the masked sync methods equal
                // PartialReplace alone. With Add set as well, nothing is batch-saved here.
                curTask = IMobileSyncHelper.Save(destDevice.Settings.WallpapaperSetting);
                if (curTask != null)
                {
                    res &= ExecuteTask(curTask, 0);
                    curTask = null;
                }
                // Raised only on this batch-save path, with the combined result of the items and
                // the save.
                this.FireChildTasksCompleted(res);
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.Settings.WallpapaperSetting; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.Settings.WallpapaperSetting; }
        }
        public int FilterContentCount { get { return this.filterContentCount; } }
    }

}
