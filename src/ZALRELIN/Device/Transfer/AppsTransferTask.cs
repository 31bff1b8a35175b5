using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Installs the source's own apps (not its system apps) on the destination from their
    /// packages. An app installed there already is skipped as a duplicate.
    /// </summary>
    public class AppsTransferTask : FileContentTransferTask
    {
        public AppsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Apps, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_APPS", "Apps");
            this.sourceReadSync = sourceDevice.AppManager.Applications;
        }

        public AppsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        private ArrayList UserApps()
        {
            ArrayList apps = new ArrayList();
            foreach (IDeviceAppItem app in sourceDevice.AppManager.Applications)
            {
                if (!app.IsSystem)
                {
                    apps.Add(app);
                }
            }
            return apps;
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            long size = 0;
            ArrayList apps = UserApps();
            foreach (IDeviceAppItem app in apps)
            {
                size += app.Size;
            }
            this.contentCount = apps.Count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.AppManager.Applications.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = UserApps();
            }
            long size = 0;
            foreach (IDeviceAppItem app in transferItems)
            {
                size += app.Size;
            }
            this.transferCount = transferItems.Count;
            this.transferSize = size;
        }

        /// <summary>
        /// Each install ends the app's item, as OnItemCompleted counts it.
        /// </summary>
        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            IAppItemList destList = destDevice.AppManager.Applications;
            foreach (IDeviceAppItem app in transferItems)
            {
                if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                {
                    return false;
                }
                if (destList.Find(app.PackageName) != null)
                {
                    this.duplicatedCount++;
                    OnItemCompleted(app, new SyncItemCompletedEventArgs(null, app, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                    continue;
                }
                using (DeviceFileProvider package = new DeviceFileProvider(app, false))
                {
                    curTask = destList.Add(app.FileName).Put(package, AppInstallMedia.Auto, AppInstallOptions.Default, OnItemCompleted, null);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                    }
                    curTask = null;
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.AppManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.AppManager; }
        }
    }
}
