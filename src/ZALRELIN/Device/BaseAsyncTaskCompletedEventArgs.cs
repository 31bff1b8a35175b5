using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// How a task ended.
    /// </summary>
    public class BaseAsyncTaskCompletedEventArgs : EventArgs
    {
        public BaseAsyncTaskCompletedEventArgs(IAsyncTask task, object userState, bool success, int errorCode, string errorText)
        {
            Task = task;
            UserState = userState;
            IsSuccessCompleted = success;
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        public IAsyncTask Task { get; private set; }

        public object UserState { get; private set; }

        public bool IsSuccessCompleted { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }

        public bool Cancelled { get; internal set; }

        public TimeSpan ElapsedTime { get; internal set; }

        public TaskCompletedStatus Status
        {
            get { return IsSuccessCompleted ? TaskCompletedStatus.Success : TaskCompletedStatus.Failed; }
        }
    }
}
