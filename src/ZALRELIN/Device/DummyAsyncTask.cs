namespace ZALRELIN.Device
{
    /// <summary>
    /// A task with nothing to do: it completes as it is made, with the given outcome and text.
    /// </summary>
    public class DummyAsyncTask : AsyncTask
    {
        public DummyAsyncTask(bool success, string errorText)
            : this(success, errorText, null, null)
        {
        }

        public DummyAsyncTask(bool success, SyncCompletedHandler completed, object userState)
            : this(success, null, completed, userState)
        {
        }

        /// <summary>
        /// The end of an item's save that had nothing to send; completed gets it as an item's end.
        /// </summary>
        public DummyAsyncTask(bool success, SyncItemCompletedHandler completed, object userState)
            : base(null, userState)
        {
            if (completed != null)
                Completed += delegate(object sender, SyncCompletedEventArgs e) { completed(sender, new SyncItemCompletedEventArgs(e, SyncItemAction.None)); };
            FireCompleted(success);
        }

        public DummyAsyncTask(bool success, string errorText, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            ErrorText = errorText;
            FireCompleted(success);
        }
    }
}
