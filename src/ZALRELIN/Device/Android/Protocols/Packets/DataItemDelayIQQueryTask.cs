namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Makes the request that saves a data item, from the item as it is when the request is sent.
    /// </summary>
    public delegate IQPacket GetIQQueryHandler(IDataItem dataItem);

    /// <summary>
    /// A data item's save whose request is made only when the task runs, so it follows the item's
    /// state at that moment; a null request sends nothing.
    /// </summary>
    public class DataItemDelayIQQueryTask : DataItemIQQueryTask
    {
        private readonly GetIQQueryHandler getQuery;

        public DataItemDelayIQQueryTask(IDataItem dataItem, GetIQQueryHandler getQuery, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
            : base(dataItem, null, callback, completed, userState)
        {
            this.getQuery = getQuery;
        }

        protected override IQPacket GetQuery()
        {
            return getQuery(DataItem);
        }
    }
}
