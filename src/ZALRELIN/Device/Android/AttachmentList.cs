using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The parts of an MMS; they are read and written with their message.
    /// </summary>
    internal class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList
    {
        private readonly SMSManager owner;
        private readonly SmsItem sms;

        public AttachmentList(SMSManager owner, SmsItem sms)
        {
            this.owner = owner;
            this.sms = sms;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SyncWithTask; }
        }

        public SyncState SyncState
        {
            get { return owner.SyncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        /// <summary>
        /// The message is saved with them.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            sms.SetModified();
            IQQueryTask task = sms.GetSaveTask(itemCompleted, userState);
            return owner.Save(new IQQueryTask[] { task }, allCompleted, userState);
        }

        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            Attachment attachment = new Attachment(owner, title, fileName, mimeType, mediaType);
            Add(attachment);
            return attachment;
        }

        public IAttachment Find(object id)
        {
            foreach (Attachment attachment in this)
            {
                if (object.Equals(attachment.Id, id))
                    return attachment;
            }
            return null;
        }

        public bool Remove(IAttachment value)
        {
            return base.Remove(value);
        }
    }
}
