namespace ZALRELIN.Device
{
    /// <summary>
    /// Passed to SyncCompletedHandler. Result is the outcome as a SyncResult; the task's own
    /// result object is SyncResult.
    /// </summary>
    public class SyncCompletedEventArgs : AsyncTaskCompletedEventArgs
    {
        public SyncCompletedEventArgs(object userState, SyncResult result, int errorCode, string errorText)
            : base(null, userState, result != ZALRELIN.Device.SyncResult.Fail, errorCode, errorText, null)
        {
            Result = result;
        }

        internal SyncCompletedEventArgs(AsyncTask task, bool success)
            : base(task, task.UserState, success, task.ErrorCode, task.ErrorText, task.Result)
        {
            Result = success ? ZALRELIN.Device.SyncResult.Success : ZALRELIN.Device.SyncResult.Fail;
            Cancelled = task.IsCancelled;
            ElapsedTime = task.WorkingTime;
        }

        public new SyncResult Result { get; private set; }

        public object SyncResult
        {
            get { return base.Result; }
        }
    }
}
