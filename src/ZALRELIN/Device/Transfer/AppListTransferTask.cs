using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the list of the source's apps (id, name, version) into the destination's app list,
    /// for the user to install them there. An app the list has already is skipped as a duplicate.
    /// </summary>
    public class AppListTransferTask : RecordsTransferTask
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

        protected override bool FindsDuplicates
        {
            get { return true; }
        }

        protected override bool SizedByDB
        {
            get { return false; }
        }

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.AppListManager.AppList;
        }

        protected override string KeyOf(object item)
        {
            return ((IAppListItem)item).Id;
        }

        protected override IMobileItemSync Add(ICollection destList, object item)
        {
            IAppListItem source = (IAppListItem)item;
            return ((IAppListItemList)destList).Add(source.Id, source.Name, source.Version);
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
