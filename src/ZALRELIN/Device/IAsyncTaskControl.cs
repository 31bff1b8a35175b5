namespace ZALRELIN.Device
{
    public interface IAsyncTaskControl
    {
        /// <summary>
        /// The task running this one through ExecuteTask, or null.
        /// </summary>
        IAsyncTask ParentTask { get; }

        AsyncTaskState State { get; }

        /// <summary>
        /// Starts the work on its own thread; false when it already ran or was started.
        /// </summary>
        bool Start();

        void Cancel();
    }
}
