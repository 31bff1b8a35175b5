namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs the tasks added to it in turn, each once it has been started.
    /// </summary>
    public interface IAsyncTaskScheduler
    {
        bool Add(ISchedulableAsyncTask task);

        /// <summary>
        /// Cancels every task waiting or running.
        /// </summary>
        void Clear();

        /// <summary>
        /// Waits until no started task is waiting or running.
        /// </summary>
        bool WaitDone(int milliseconds);
    }
}
