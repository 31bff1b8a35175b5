namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs the tasks added to it one at a time, in the order they are started.
    /// </summary>
    public class SingleAsyncTaskScheduler : IAsyncTaskScheduler
    {
        private readonly AsyncTaskParallelScheduler scheduler = new AsyncTaskParallelScheduler(1);

        public bool Add(ISchedulableAsyncTask task)
        {
            return scheduler.Add(task);
        }

        public void Clear()
        {
            scheduler.Clear();
        }

        public bool WaitDone(int milliseconds)
        {
            return scheduler.WaitDone(milliseconds);
        }
    }
}
