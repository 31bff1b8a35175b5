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

        public DummyAsyncTask(bool success, string errorText, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            ErrorText = errorText;
            FireCompleted(success);
        }
    }
}
