using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs the tasks added to it, in the order they are started, at most MaxParallelTaskCount at
    /// a time.
    /// </summary>
    public class AsyncTaskParallelScheduler : IParallelAsyncTaskScheduler
    {
        private readonly object gate = new object();
        private readonly Queue<ISchedulableAsyncTask> waiting = new Queue<ISchedulableAsyncTask>();
        private readonly List<ISchedulableAsyncTask> running = new List<ISchedulableAsyncTask>();
        private readonly ManualResetEvent idle = new ManualResetEvent(true);
        private int maxParallelTaskCount;

        public AsyncTaskParallelScheduler(int maxParallelTaskCount)
        {
            this.maxParallelTaskCount = maxParallelTaskCount;
        }

        public int MaxParallelTaskCount
        {
            get { return maxParallelTaskCount; }
            set
            {
                maxParallelTaskCount = value;
                RunNext();
            }
        }

        /// <summary>
        /// Takes a task that has not started. The first Add only binds the task to this scheduler:
        /// it runs in its turn once it is started, when its Start adds it again to queue it. False
        /// for a task started, queued or bound to another scheduler.
        /// </summary>
        public bool Add(ISchedulableAsyncTask task)
        {
            lock (gate)
            {
                if (task.State != AsyncTaskState.None || waiting.Contains(task))
                    return false;
                if (task.Scheduler != this)
                {
                    if (task.Scheduler != null)
                        return false;
                    task.Scheduler = this;
                    task.Completed += OnTaskCompleted;
                    return true;
                }
                waiting.Enqueue(task);
                idle.Reset();
            }
            RunNext();
            return true;
        }

        public void Clear()
        {
            List<ISchedulableAsyncTask> tasks;
            lock (gate)
            {
                tasks = new List<ISchedulableAsyncTask>(waiting);
                tasks.AddRange(running);
            }
            foreach (ISchedulableAsyncTask task in tasks)
                task.Cancel();
        }

        public bool WaitDone(int milliseconds)
        {
            return idle.WaitOne(milliseconds);
        }

        private void RunNext()
        {
            List<ISchedulableAsyncTask> starting = new List<ISchedulableAsyncTask>();
            lock (gate)
            {
                while (running.Count < maxParallelTaskCount && waiting.Count > 0)
                {
                    ISchedulableAsyncTask task = waiting.Dequeue();
                    // A task cancelled while it waited has completed already.
                    if (!task.IsCompleted)
                    {
                        running.Add(task);
                        starting.Add(task);
                    }
                }
                if (running.Count == 0 && waiting.Count == 0)
                    idle.Set();
            }
            foreach (ISchedulableAsyncTask task in starting)
                task.Run();
        }

        private void OnTaskCompleted(object sender, SyncCompletedEventArgs e)
        {
            ISchedulableAsyncTask task = (ISchedulableAsyncTask)sender;
            task.Completed -= OnTaskCompleted;
            lock (gate)
                running.Remove(task);
            RunNext();
        }
    }
}
