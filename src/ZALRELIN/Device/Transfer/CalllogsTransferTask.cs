using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the call log.
    /// </summary>
    public class CalllogsTransferTask : RecordsTransferTask
    {
        public CalllogsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.CallLogs, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CALLLOG", "Call Logs");
            this.sourceReadSync = sourceDevice.CallManager.CallLog;
        }

        public CalllogsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.CallManager.CallLog;
        }

        /// <summary>
        /// Two calls are the same when number and time match.
        /// </summary>
        protected override string KeyOf(object item)
        {
            ICallItem call = (ICallItem)item;
            return call.Number + "_" + call.Time.Ticks;
        }

        protected override IMobileItemSync Add(ICollection destList, object item)
        {
            ICallItem source = (ICallItem)item;
            ICallItem call = ((ICallItemList)destList).Add(source.Number, source.Time, source.Duration, source.CallType);
            IMobileAssignable assignable = call as IMobileAssignable;
            if (assignable != null)
            {
                assignable.Assign(source);
            }
            else
            {
                call.ContactName = source.ContactName;
            }
            return call;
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
