using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the text messages, read from the source's flat list of all messages.
    /// </summary>
    public class MessagesTransferTask : RecordsTransferTask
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

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.SmsManager.AllSms;
        }

        /// <summary>
        /// Two messages are the same when number, time and text match.
        /// </summary>
        protected override string KeyOf(object item)
        {
            ISmsItem sms = (ISmsItem)item;
            return sms.Number + "_" + sms.Time.Ticks + "_" + sms.Body;
        }

        protected override IMobileItemSync Add(ICollection destList, object item)
        {
            ISmsItem source = (ISmsItem)item;
            ISmsItem sms = ((ISmsItemList)destList).Add(source.SmsType, source.Number, source.Body);
            IMobileAssignable assignable = sms as IMobileAssignable;
            if (assignable != null)
            {
                assignable.Assign(source);
            }
            else
            {
                sms.Subject = source.Subject;
                sms.Time = source.Time;
                sms.SendState = source.SendState;
                sms.Locked = source.Locked;
                sms.Read = source.Read;
            }
            return sms;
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
