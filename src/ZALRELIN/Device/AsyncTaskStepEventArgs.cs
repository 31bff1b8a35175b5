using System;

namespace ZALRELIN.Device
{
    public class AsyncTaskStepEventArgs : EventArgs, IAsyncTaskStepEventArgs
    {
        public AsyncTaskStepEventArgs(IAsyncTask task, object value, string name, object step)
            : this(task, value, name, step, 0, string.Empty, TaskCompletedStatus.InProcess)
        {
        }

        public AsyncTaskStepEventArgs(IAsyncTask task, object value, string name, object step, string errorText, TaskCompletedStatus status)
            : this(task, value, name, step, 0, errorText, status)
        {
        }

        public AsyncTaskStepEventArgs(IAsyncTask task, object value, string name, object step, int errorCode, string errorText, TaskCompletedStatus status)
        {
            Task = task;
            Value = value;
            Name = name;
            Step = step;
            ErrorCode = errorCode;
            ErrorText = errorText;
            Status = status;
        }

        public IAsyncTask Task { get; private set; }

        public string Name { get; private set; }

        public object Step { get; private set; }

        public object Value { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }

        public TaskCompletedStatus Status { get; private set; }

        public bool Handled { get; set; }
    }
}
