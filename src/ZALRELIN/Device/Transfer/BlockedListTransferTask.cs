using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the blocked numbers. A number the destination blocks already, or has just been given,
    /// is skipped as a duplicate.
    /// </summary>
    public class BlockedListTransferTask : RecordsTransferTask
    {
        public BlockedListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.BlockedList, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_BLOCKEDLIST", "Blocked List");
            this.sourceReadSync = sourceDevice.CallManager.BlockedList;
        }

        public BlockedListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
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
            return device.CallManager.BlockedList;
        }

        protected override string KeyOf(object item)
        {
            return ((IBlockedCallItem)item).Number ?? string.Empty;
        }

        protected override IMobileItemSync Add(ICollection destList, object item)
        {
            IBlockedCallItem source = (IBlockedCallItem)item;
            destKeys.Add(KeyOf(source));
            return ((IBlockedCallList)destList).Add(source.Number, source.UnCanonNumber);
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
