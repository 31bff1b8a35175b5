using System;
using System.Linq;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's message threads; loaded and saved by their manager, with the messages.
    /// </summary>
    internal class SmsThreadList : DataItemList<SmsThread, ISmsThread>, ISmsThreadList
    {
        private readonly SMSManager owner;

        public SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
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

        public ISmsThread Add(int id)
        {
            return Add(id, new string[0], DateTime.Now);
        }

        /// <summary>
        /// With id 0 the thread gets an id of its own until the phone gives it one.
        /// </summary>
        public ISmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            SmsThread thread = new SmsThread(owner, id, numbers, lastTime);
            Add(thread);
            return thread;
        }

        public ISmsThread Find(int id)
        {
            foreach (SmsThread thread in this)
            {
                if (thread.Id == id)
                    return thread;
            }
            return null;
        }

        /// <summary>
        /// The thread with just these numbers, in any order.
        /// </summary>
        public ISmsThread Find(string[] numbers)
        {
            foreach (SmsThread thread in this)
            {
                if (thread.Numbers.Length == numbers.Length && thread.Numbers.All(n => numbers.Any(m => PhoneNumberUtils.compare(n, m, false))))
                    return thread;
            }
            return null;
        }

        public bool Remove(ISmsThread value)
        {
            return base.Remove(value);
        }
    }
}
