namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A blocked number over its record. Blocked numbers are written by their list, so the item
    /// has no save of its own.
    /// </summary>
    public abstract class BaseBlockedCallItem<T> : DataItem<T>, IBlockedCallItem where T : BlockedCallItemRecord, new()
    {
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Number
        {
            get { return Record.number; }
            set { Record.number = value; }
        }

        public string UnCanonNumber
        {
            get { return Record.unCanonNumber; }
            set { Record.unCanonNumber = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
