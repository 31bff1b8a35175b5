using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZALRELIN.Device
{
    public static class ParallelTask
    {
        /// <summary>
        /// As ForEach(items, maxParallelism, action), with no limit on the threads.
        /// </summary>
        public static AsyncTask ForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            return ForEach(items, -1, action);
        }

        /// <summary>
        /// A task that runs action over items on up to maxParallelism threads at once (no limit
        /// when it is not positive), taking no new item once it is cancelled.
        /// </summary>
        public static AsyncTask ForEach<T>(IEnumerable<T> items, int maxParallelism, Action<T> action)
        {
            return AsyncTask.NewTask("ParallelTask", delegate(AsyncTask task)
            {
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = maxParallelism > 0 ? maxParallelism : -1 };
                return Parallel.ForEach(items, options, delegate(T item, ParallelLoopState loop)
                {
                    if (task.CanContinue)
                        action(item);
                    else
                        loop.Stop();
                }).IsCompleted;
            }, null, null);
        }
    }
}
