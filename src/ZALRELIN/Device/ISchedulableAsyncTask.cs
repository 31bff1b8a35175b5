namespace ZALRELIN.Device
{
    /// <summary>
    /// A task a scheduler can hold: once added, starting it queues it with the scheduler, which
    /// runs it in its turn.
    /// </summary>
    public interface ISchedulableAsyncTask : IAsyncTask
    {
        IAsyncTaskScheduler Scheduler { get; set; }

        /// <summary>
        /// Starts the work on its own thread now, whatever the scheduler.
        /// </summary>
        void Run();
    }
}
