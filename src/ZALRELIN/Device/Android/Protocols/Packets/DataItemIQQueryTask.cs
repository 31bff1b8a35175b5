namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Sends the save of one data item. After the callback has seen the answer, the item's
    /// completed handler gets the outcome, with the item as sender. A task without a callback
    /// takes a response as the item saved and accepts its changes; with a callback, that is the
    /// callback's to decide.
    /// </summary>
    public class DataItemIQQueryTask : IQQueryTask
    {
        private readonly IDataItem dataItem;
        private readonly bool hasCallback;
        private readonly SyncItemCompletedHandler itemCompleted;

        public DataItemIQQueryTask(IDataItem dataItem, IQPacket query, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
            : base(query, callback, null, null, userState)
        {
            this.dataItem = dataItem;
            this.hasCallback = callback != null;
            this.itemCompleted = completed;
        }

        public IDataItem DataItem
        {
            get { return dataItem; }
        }

        public override void OnIQCompleted(object sender, IQResponseEventArgs e)
        {
            base.OnIQCompleted(sender, e);
            bool success = e.State == IQResponseType.response;
            if (success && !hasCallback && dataItem != null)
                dataItem.AcceptChanges();
            if (itemCompleted != null)
            {
                MediaAction action = Query != null ? Query.Query.action : MediaAction.none;
                SyncItemAction itemAction = action == MediaAction.add ? SyncItemAction.Add
                    : action == MediaAction.remove ? SyncItemAction.Remove : SyncItemAction.Saving;
                itemCompleted(dataItem, new SyncItemCompletedEventArgs(UserState, dataItem,
                    success ? SyncResult.Success : SyncResult.Fail, e.ErrorCode, e.ErrorText, itemAction));
            }
        }
    }
}
