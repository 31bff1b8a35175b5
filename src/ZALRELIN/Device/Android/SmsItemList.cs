using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Messages: all of the phone's, or those of a thread. A message added to a thread is also one
    /// of all the messages. Loaded and saved by their manager.
    /// </summary>
    internal class SmsItemList : DataItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        private readonly SMSManager owner;
        private readonly SmsThread thread;

        public SmsItemList(SMSManager owner, SmsThread thread)
        {
            this.owner = owner;
            this.thread = thread;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SyncWithTask | MobileSyncMethods.SyncWithCompletedHandler; }
        }

        public SyncState SyncState
        {
            get { return owner.SyncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave | MobileSyncSupports.SyncVersion; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return owner.Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return owner.Save(allCompleted, itemCompleted, userState);
        }

        /// <summary>
        /// A new message (a draft) to numbers; one added to all the messages goes in the thread of
        /// its number, a new thread when there is none.
        /// </summary>
        public ISmsItem Add(SmsType SmsType, string numbers, string body)
        {
            SmsThread to = thread ?? (SmsThread)owner.Threads.Find(new string[] { numbers }) ?? (SmsThread)owner.Threads.Add(0, new string[] { numbers }, DateTime.Now);
            SmsItem sms = new SmsItem(owner, to, SmsType, numbers, body);
            to.ItemList.Add(sms);
            owner.AllSmsList.Add(sms);
            return sms;
        }

        public ISmsItem Find(int id)
        {
            foreach (SmsItem sms in this)
            {
                if (sms.Id == id)
                    return sms;
            }
            return null;
        }

        public bool Remove(ISmsItem value)
        {
            return base.Remove(value);
        }
    }
}
