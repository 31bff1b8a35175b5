namespace ZALRELIN.Device
{
    public class AsyncTaskCompletedEventArgs : BaseAsyncTaskCompletedEventArgs
    {
        public AsyncTaskCompletedEventArgs(IAsyncTask task, object userState, bool success, int errorCode, string errorText, object result)
            : base(task, userState, success, errorCode, errorText)
        {
            Result = result;
        }

        /// <summary>
        /// The task's Result.
        /// </summary>
        public object Result { get; private set; }
    }
}
