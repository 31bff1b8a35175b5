namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A count and size of one kind of data, with the state of its last load; dirtied when the
    /// data changed since.
    /// </summary>
    class StatItem : IStatItem
    {
        public int Count { get; set; }

        public long Size { get; set; }

        public bool IsDirtied { get; set; }

        public SyncState SyncState { get; set; }

        public void MarkDirty()
        {
            IsDirtied = true;
        }
    }
}
