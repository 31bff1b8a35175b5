using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A job that runs in the background and completes once, with a success flag, an error and a
    /// result. Completed, ProgressChanged and StepChanged report on it.
    /// </summary>
    public interface IAsyncTask : IAsyncResult, ISyncTaskEvents, IAsyncTaskEvents, IAsyncTaskControl
    {
        Exception Error { get; }

        int ErrorCode { get; }

        string ErrorText { get; }

        bool IsSuccessCompleted { get; }

        /// <summary>
        /// Waits for completion; true only when the task completed successfully.
        /// </summary>
        bool WaitDone();

        bool WaitDone(int milliseconds);
    }
}
