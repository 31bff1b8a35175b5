using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A message thread of the phone: the numbers it is with (address, comma-separated), the time
    /// of its last message and its messages.
    /// </summary>
    internal class SmsThread : DataItem<SmsThread.ThreadRecord>, ISmsThread
    {
        private readonly SMSManager owner;
        private readonly SmsItemList items;

        public SmsThread(SMSManager owner, int id, string[] numbers, DateTime time)
        {
            this.owner = owner;
            items = new SmsItemList(owner, this);
            Record.id = id != 0 ? id : new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.numbers = numbers;
            Record.time = time;
        }

        public SmsThread(SMSManager owner, SmsThreadNode node)
            : this(owner, node.id, (node.address ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), AndroidUtils.UTCToDateTime(node.date))
        {
            Record.read = node.read;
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

        public string[] Numbers
        {
            get { return Record.numbers; }
        }

        public DateTime Time
        {
            get { return Record.time; }
        }

        public ISmsItemList Items
        {
            get { return items; }
        }

        internal SmsItemList ItemList
        {
            get { return items; }
        }

        public int MessageCount
        {
            get { return items.Count; }
        }

        public int UnReadCount
        {
            get
            {
                int count = 0;
                foreach (SmsItem sms in items)
                {
                    if (!sms.Read)
                        count++;
                }
                return count;
            }
        }

        public bool AllRead
        {
            get { return UnReadCount == 0; }
        }

        /// <summary>
        /// The body of its last message.
        /// </summary>
        public string Snippet
        {
            get
            {
                SmsItem last = null;
                foreach (SmsItem sms in items)
                {
                    if (last == null || sms.Time >= last.Time)
                        last = sms;
                }
                return last != null ? last.Body : string.Empty;
            }
        }

        /// <summary>
        /// The names of the contacts with the numbers, or the numbers where there is none.
        /// </summary>
        public string DisplayName
        {
            get
            {
                List<string> names = new List<string>();
                foreach (SmsContactName name in Names)
                    names.Add(string.IsNullOrEmpty(name.ContactName) ? name.Number : name.ContactName);
                return string.Join(", ", names);
            }
        }

        public SmsContactName[] Names
        {
            get
            {
                List<SmsContactName> names = new List<SmsContactName>();
                foreach (string number in Numbers)
                {
                    IContact contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
                    names.Add(new SmsContactName { Number = number, ContactId = contact != null ? contact.Id : 0, ContactName = contact != null ? contact.FullName : null });
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// The messages are read with all the others.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }

        /// <summary>
        /// The message goes in the thread as one for the phone to send (its outbox), saved at once.
        /// </summary>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            SmsItem sms = (SmsItem)items.Add(smsType, toNumber, content);
            sms.SendState = SmsSendState.Sending;
            List<IQQueryTask> tasks = new List<IQQueryTask>();
            if (ItemState == DataItemState.Added)
                tasks.Add(GetSaveTask(null, null));
            tasks.Add(sms.GetSaveTask(null, null));
            task = owner.Save(tasks, completed, null);
            return sms;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            return task != null ? owner.Save(new IQQueryTask[] { task }, null, userState) : null;
        }

        /// <summary>
        /// Null for an unchanged thread.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            SmsThreadNode node = new SmsThreadNode { id = Id, address = string.Join(",", Numbers), date = AndroidUtils.DateTimeToUTC(Time), read = Record.read };
            switch (ItemState)
            {
                case DataItemState.Deleted:
                    return owner.GetSingleTask(this, new SmsThreadUpdateQuery(MediaAction.remove, node), null, completed, userState);
                case DataItemState.Added:
                    return owner.GetSingleTask(this, new SmsThreadUpdateQuery(MediaAction.add, node), delegate(SmsBatchResponse answer)
                    {
                        foreach (SmsThreadNode added in answer.thread ?? new SmsThreadNode[0])
                        {
                            if (added.oldid == Id)
                                RemapId(added.oldid, added.id);
                        }
                    }, completed, userState);
                case DataItemState.Modified:
                    return new DataItemIQQueryTask(this, new IQPacket(IQPacketType.set, new SmsThreadUpdateQuery(MediaAction.update, node)), null, completed, userState);
            }
            return null;
        }

        /// <summary>
        /// The phone gave the thread another id: it and its messages take it.
        /// </summary>
        public void RemapId(int oldId, int newId)
        {
            Record.id = newId;
            foreach (SmsItem sms in items)
            {
                if (sms.ThreadId == oldId)
                    sms.ThreadId = newId;
            }
        }

        internal class ThreadRecord : DataRecord
        {
            public int id;
            public string[] numbers;
            public DateTime time;
            public bool read;
        }
    }
}
