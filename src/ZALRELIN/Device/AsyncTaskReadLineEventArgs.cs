using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// One line a task read (Result) and the task, which a handler may complete.
    /// </summary>
    public class AsyncTaskReadLineEventArgs : EventArgs
    {
        public AsyncTaskReadLineEventArgs(AsyncTask task, string result)
        {
            Task = task;
            Result = result;
        }

        public AsyncTask Task { get; private set; }

        public string Result { get; private set; }
    }
}
