using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A call-history entry over its record; the platform's entry saves itself.
    /// </summary>
    public abstract class BaseCalllog<T> : DataItem<T>, ICallItem where T : BaseCalllogRecord, new()
    {
        public int Id
        {
            get { return Record.id; }
        }

        public string Number
        {
            get { return Record.number; }
        }

        public DateTime Time
        {
            get { return Record.time; }
        }

        public TimeSpan Duration
        {
            get { return Record.duration; }
        }

        public CallType CallType
        {
            get { return Record.calltype; }
        }

        public int ContactId
        {
            get { return Record.contactid; }
            set { Record.contactid = value; }
        }

        public virtual string ContactName
        {
            get { return Record.contactName; }
            set { Record.contactName = value; }
        }

        public abstract IAsyncTask Save(SyncItemCompletedHandler completed, object userState);
    }
}
