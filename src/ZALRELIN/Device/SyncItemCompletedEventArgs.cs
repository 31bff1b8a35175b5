namespace ZALRELIN.Device
{
    public delegate void SyncItemCompletedHandler(object sender, SyncItemCompletedEventArgs e);

    /// <summary>
    /// The end of one item's sync within a list's save.
    /// </summary>
    public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
    {
        public SyncItemCompletedEventArgs(object userState, object item, SyncResult result, int errorCode, string errorText, SyncItemAction action)
            : base(userState, result, errorCode, errorText)
        {
            Item = item;
            Action = action;
        }

        /// <summary>
        /// The end of an item's work done by a task of its own: the task is the item.
        /// </summary>
        public SyncItemCompletedEventArgs(IAsyncTask task, object userState, SyncResult result, int errorCode, string errorText)
            : this(userState, task, result, errorCode, errorText, SyncItemAction.None)
        {
        }

        /// <summary>
        /// The end of an item's task, told by how the task ended; the item is not known to e.
        /// </summary>
        public SyncItemCompletedEventArgs(SyncCompletedEventArgs e, SyncItemAction action)
            : this(e.UserState, null, e.Result, e.ErrorCode, e.ErrorText, action)
        {
        }

        public object Item { get; private set; }

        public SyncItemAction Action { get; private set; }
    }
}
