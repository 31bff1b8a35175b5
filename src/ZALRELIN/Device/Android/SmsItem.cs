using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// One message of a thread. Its box on the phone (SmsNode.type: 1 inbox, 2 sent, 3 draft,
    /// 4 outbox, 5 failed, 6 queued) is its send state; one with parts is an MMS, its first part
    /// the text.
    /// </summary>
    internal class SmsItem : DataItem<SmsItem.SmsRecord>, ISmsItem
    {
        private static readonly SmsSendState[] States = { SmsSendState.None, SmsSendState.InBox, SmsSendState.Sent, SmsSendState.Draft, SmsSendState.Sending, SmsSendState.Fail, SmsSendState.Pending };

        private readonly SMSManager owner;
        private readonly SmsThread thread;
        private readonly AttachmentList attachments;

        public SmsItem(SMSManager owner, SmsThread thread, SmsType type, string number, string body)
        {
            this.owner = owner;
            this.thread = thread;
            attachments = new AttachmentList(owner, this);
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.threadId = thread != null ? thread.Id : 0;
            Record.type = type;
            Record.number = number;
            Record.body = body;
            Record.time = DateTime.Now;
            Record.sendState = SmsSendState.Draft;
            Record.read = true;
        }

        public SmsItem(SMSManager owner, SmsThread thread, SmsNode node)
            : this(owner, thread, node.parts != null && node.parts.Length > 0 ? SmsType.MMS : SmsType.SMS, node.address, node.body)
        {
            Record.id = node.id;
            Record.threadId = node.threadid;
            Record.subject = node.subject;
            Record.time = AndroidUtils.UTCToDateTime(node.date);
            Record.sendState = node.type >= 0 && node.type < States.Length ? States[node.type] : SmsSendState.None;
            Record.read = node.read;
            Record.locked = node.locked;
            if (node.parts != null)
            {
                foreach (SmsPartNode part in node.parts)
                {
                    Attachment attachment = new Attachment(owner, part);
                    attachments.ListAdd(attachment);
                    attachment.AcceptChanges();
                }
            }
        }

        public int Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// On the phone already (not new): a change of it goes in the batch of a save.
        /// </summary>
        public bool ItemExists
        {
            get { return ItemState != DataItemState.Added; }
        }

        public int ThreadId
        {
            get { return Record.threadId; }
            internal set { Record.threadId = value; }
        }

        public string Number
        {
            get { return Record.number; }
            set { Record.number = value; }
        }

        public string Subject
        {
            get { return Record.subject; }
            set { Record.subject = value; }
        }

        public string Body
        {
            get { return Record.body; }
            set { Record.body = value; }
        }

        public SmsType SmsType
        {
            get { return Record.type; }
            set { Record.type = value; }
        }

        public DateTime Time
        {
            get { return Record.time; }
            set { Record.time = value; }
        }

        public SmsSendState SendState
        {
            get { return Record.sendState; }
            set { Record.sendState = value; }
        }

        public string ContactId
        {
            get { return Record.contactId; }
            set { Record.contactId = value; }
        }

        public bool Locked
        {
            get { return Record.locked; }
            set { Record.locked = value; }
        }

        public bool Read
        {
            get { return Record.read; }
            set { Record.read = value; }
        }

        public IAttachmentList Attachments
        {
            get { return attachments; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            return task != null ? owner.Save(new IQQueryTask[] { task }, null, userState) : null;
        }

        /// <summary>
        /// Null for an unchanged message.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            SmsNode node = new SmsNode { id = Id, threadid = ThreadId, address = Number, subject = Subject, body = Body, date = AndroidUtils.DateTimeToUTC(Time), type = Math.Max(0, Array.IndexOf(States, SendState)), read = Read, locked = Locked };
            if (attachments.Count > 0)
            {
                node.parts = new SmsPartNode[attachments.Count];
                for (int i = 0; i < attachments.Count; i++)
                    node.parts[i] = ((Attachment)attachments[i]).ToNode();
            }
            switch (ItemState)
            {
                case DataItemState.Deleted:
                    return owner.GetSingleTask(this, new SmsUpdateQuery(MediaAction.remove, node), null, completed, userState);
                case DataItemState.Added:
                    return owner.GetSingleTask(this, new SmsUpdateQuery(MediaAction.add, node), delegate(SmsBatchResponse answer)
                    {
                        foreach (SmsNode added in answer.sms ?? new SmsNode[0])
                        {
                            if (added.oldid == Id)
                                RemapId(added.oldid, added.id);
                        }
                    }, completed, userState);
                case DataItemState.Modified:
                    return new DataItemIQQueryTask(this, new IQPacket(IQPacketType.set, new SmsUpdateQuery(MediaAction.update, node)), null, completed, userState);
            }
            return null;
        }

        public void RemapId(int oldId, int newId)
        {
            Record.id = newId;
        }

        /// <summary>
        /// A deleted message, once accepted, also leaves its thread.
        /// </summary>
        public override void AcceptChanges()
        {
            bool deleted = ItemState == DataItemState.Deleted;
            base.AcceptChanges();
            if (deleted && thread != null)
                thread.ItemList.ListRemove(this);
        }

        internal class SmsRecord : DataRecord
        {
            public int id;
            public int threadId;
            public string number;
            public string subject;
            public string body;
            public SmsType type;
            public DateTime time;
            public SmsSendState sendState;
            public string contactId;
            public bool locked;
            public bool read;
        }
    }
}
