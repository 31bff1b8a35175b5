using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A task whose work is to run the tasks in Tasks, one after another by default, sharing its
    /// progress between them. It succeeds when all of them succeed. A task may be added to Tasks
    /// while another thread walks them: each walk goes over the tasks as they stood when it began.
    /// </summary>
    public class MultiAsyncTask : AsyncTask, IMultiAsyncTask
    {
        private readonly TaskCollection tasks = new TaskCollection();

        public MultiAsyncTask()
        {
        }

        public MultiAsyncTask(SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
        }

        public ICollection<IAsyncTask> Tasks
        {
            get { return tasks; }
        }

        public void Add(IAsyncTask task)
        {
            tasks.Add(task);
        }

        /// <summary>
        /// Completes every task in Tasks not yet completed, for tasks whose work was done by this
        /// task itself.
        /// </summary>
        public void FireChildTasksCompleted(bool success)
        {
            foreach (IAsyncTask task in tasks.ToArray())
            {
                AsyncTask child = task as AsyncTask;
                if (child != null)
                    child.FireCompleted(success);
            }
        }

        protected override bool OnWork(object workUserState)
        {
            return DoSerialExecuteTasks();
        }

        protected bool DoExecuteTasks(bool parallel, int maxParallelism)
        {
            return parallel ? DoParallelExecuteTasks(maxParallelism) : DoSerialExecuteTasks();
        }

        /// <summary>
        /// Runs the tasks at most maxParallelism at a time.
        /// </summary>
        protected virtual bool DoParallelExecuteTasks(int maxParallelism)
        {
            IAsyncTask[] items = tasks.ToArray();
            double totalWeight = RemainWeight;
            bool ok = true;
            AsyncTask parallel = ParallelTask.ForEach(items, maxParallelism, delegate(IAsyncTask task)
            {
                if (!DoExecuteTask(task, GetItemWeight(task, items.Length, totalWeight)))
                    ok = false;
            });
            return ExecuteTask(parallel, 0) && ok;
        }

        protected bool DoSerialExecuteTasks()
        {
            IAsyncTask[] items = tasks.ToArray();
            double totalWeight = RemainWeight;
            bool ok = true;
            foreach (IAsyncTask task in items)
                ok &= DoExecuteTask(task, GetItemWeight(task, items.Length, totalWeight));
            return ok;
        }

        protected bool DoExecuteTask(IAsyncTask task, double weight)
        {
            PreExecuteTask(task);
            return ExecuteTask(task, weight);
        }

        /// <summary>
        /// Called before each of the tasks is run.
        /// </summary>
        protected virtual void PreExecuteTask(IAsyncTask subTask)
        {
        }

        /// <summary>
        /// The share of totalWeight a task gets: by default an equal part.
        /// </summary>
        public virtual double GetItemWeight(IAsyncTask task, int taskCount, double totalWeight)
        {
            return taskCount > 0 ? totalWeight / taskCount : 0;
        }

        private class TaskCollection : ICollection<IAsyncTask>
        {
            private readonly List<IAsyncTask> items = new List<IAsyncTask>();

            public int Count
            {
                get { lock (items) return items.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public void Add(IAsyncTask item)
            {
                lock (items)
                    items.Add(item);
            }

            public bool Remove(IAsyncTask item)
            {
                lock (items)
                    return items.Remove(item);
            }

            public void Clear()
            {
                lock (items)
                    items.Clear();
            }

            public bool Contains(IAsyncTask item)
            {
                lock (items)
                    return items.Contains(item);
            }

            public void CopyTo(IAsyncTask[] array, int arrayIndex)
            {
                lock (items)
                    items.CopyTo(array, arrayIndex);
            }

            public IAsyncTask[] ToArray()
            {
                lock (items)
                    return items.ToArray();
            }

            public IEnumerator<IAsyncTask> GetEnumerator()
            {
                return ((IEnumerable<IAsyncTask>)ToArray()).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
