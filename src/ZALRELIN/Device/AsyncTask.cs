using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A job whose work (OnWork, or the worker given to the constructor) runs on its own thread
    /// and completes exactly once. The work runs child tasks through ExecuteTask, each filling a
    /// weight (a share of 0..1) of this task's progress, and reports steps through StepChanged.
    /// </summary>
    public class AsyncTask : BaseAsyncTask, IAsyncTask, IAsyncTaskExecution, ISchedulableAsyncTask, IDisposable
    {
        protected object userState;
        protected readonly object workUserState;
        private readonly Func<AsyncTask, object, bool> worker;
        private readonly object gate = new object();
        private readonly object progressGate = new object();
        private readonly object syncRoot = new object();
        private readonly ManualResetEvent doneEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent cancelEvent = new ManualResetEvent(false);
        private readonly Stopwatch watch = new Stopwatch();
        private readonly List<IAsyncTask> children = new List<IAsyncTask>();
        private readonly List<TimeEstimatingItem> estimatingItems = new List<TimeEstimatingItem>();
        private TimeEstimatingItem estimating;
        private IAsyncTaskScheduler scheduler;
        private AsyncTask parentTask;
        private volatile AsyncTaskState state;
        private volatile bool cancelled;
        private volatile bool success;
        private bool ran;
        private DateTime startTime;
        private double lastPercent;
        private double usedWeight;
        private int stepIndex;

        public AsyncTask()
            : this(null, null, null, null)
        {
        }

        public AsyncTask(SyncCompletedHandler completed, object userState)
            : this(null, null, completed, userState)
        {
        }

        public AsyncTask(string name, SyncCompletedHandler completed, object userState)
            : this(null, null, completed, userState)
        {
            Name = name;
        }

        public AsyncTask(Func<AsyncTask, object, bool> worker, SyncCompletedHandler completed)
            : this(worker, null, completed, null)
        {
        }

        /// <summary>
        /// worker is the work, called with this task and workUserState; its result is the
        /// task's success.
        /// </summary>
        public AsyncTask(Func<AsyncTask, object, bool> worker, object workUserState, SyncCompletedHandler completed, object userState)
        {
            this.worker = worker;
            this.workUserState = workUserState;
            this.userState = userState;
            ErrorText = string.Empty;
            AllocatedWeight = 1;
            AutoStart = true;
            Completed += completed;
        }

        public static AsyncTask NewTask(string name, Func<AsyncTask, bool> work, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(delegate(AsyncTask task, object state) { return work(task); }, null, completed, userState) { Name = name };
        }

        public static AsyncTask NewTask(string name, Func<AsyncTask, object, bool> work, object state, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(work, state, completed, userState) { Name = name };
        }

        public static AsyncTask NewTask<T>(string name, Func<AsyncTask, T, bool> work, T state, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(delegate(AsyncTask task, object s) { return work(task, state); }, null, completed, userState) { Name = name };
        }

        public static AsyncTask NewTask<T1, T2>(string name, Func<AsyncTask, T1, T2, bool> work, T1 arg1, T2 arg2, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(delegate(AsyncTask task, object s) { return work(task, arg1, arg2); }, null, completed, userState) { Name = name };
        }

        public static void ThreadSleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public event IAsyncTaskStepEventHandler StepChanged;

        public string Name { get; set; }

        /// <summary>
        /// Free for users of the task to lock on; the task itself never locks it.
        /// </summary>
        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public object UserState
        {
            get { return userState; }
        }

        public virtual object Result { get; protected set; }

        public Exception Error { get; protected set; }

        public int ErrorCode { get; protected set; }

        public string ErrorText { get; protected set; }

        public AsyncTaskState State
        {
            get { return state; }
        }

        public IAsyncTask ParentTask
        {
            get { return parentTask; }
        }

        /// <summary>
        /// Whoever is handed the task may start it; false when its owner starts it itself.
        /// </summary>
        public bool AutoStart { get; set; }

        public bool IsStarted
        {
            get { return state != AsyncTaskState.None; }
        }

        public bool IsCompleted
        {
            get { return state == AsyncTaskState.Completed; }
        }

        public bool IsSuccessCompleted
        {
            get { return IsCompleted && success; }
        }

        public bool IsCancelled
        {
            get { return cancelled; }
            protected set
            {
                cancelled = value;
                if (value)
                    cancelEvent.Set();
                else
                    cancelEvent.Reset();
            }
        }

        /// <summary>
        /// False once the task is cancelled or completed: the work should stop.
        /// </summary>
        public bool CanContinue
        {
            get { return !cancelled && !IsCompleted; }
        }

        public TaskCompletedStatus CompletedStatus
        {
            get
            {
                if (!IsCompleted)
                    return TaskCompletedStatus.InProcess;
                return success ? TaskCompletedStatus.Success : TaskCompletedStatus.Failed;
            }
        }

        /// <summary>
        /// How long the work has run.
        /// </summary>
        public TimeSpan WorkingTime
        {
            get { return watch.Elapsed; }
        }

        /// <summary>
        /// True when the task was cancelled before its work ever began.
        /// </summary>
        protected bool IsCancelledAndStateNone
        {
            get { return cancelled && !ran; }
        }

        /// <summary>
        /// When the outermost task running this one began its work.
        /// </summary>
        protected DateTime ParentTaskStartTime
        {
            get { return parentTask != null ? parentTask.ParentTaskStartTime : startTime; }
        }

        /// <summary>
        /// Reports 100 percent when the task completes successfully.
        /// </summary>
        protected bool CompleteProgress { get; set; }

        protected double LastPercent
        {
            get { return lastPercent; }
        }

        protected double RemainingProgressPercentage
        {
            get { return 100 - lastPercent; }
        }

        /// <summary>
        /// The weight this task shares out to its steps and children, 1 at first.
        /// </summary>
        protected double AllocatedWeight { get; set; }

        /// <summary>
        /// The part of AllocatedWeight not yet given to a step or child.
        /// </summary>
        public double RemainWeight
        {
            get
            {
                lock (gate)
                    return Math.Max(0, AllocatedWeight - usedWeight);
            }
        }

        /// <summary>
        /// Number of equal steps IncStep shares the remaining weight into.
        /// </summary>
        protected int StepCount { get; set; }

        protected double EstimatingAverageSpeed
        {
            get { return estimating != null ? estimating.AverageSpeed : 0; }
        }

        IAsyncTaskScheduler ISchedulableAsyncTask.Scheduler
        {
            get { return scheduler; }
            set { scheduler = value; }
        }

        object IAsyncResult.AsyncState
        {
            get { return userState; }
        }

        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return doneEvent; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return false; }
        }

        public bool Start()
        {
            return Start(false);
        }

        /// <summary>
        /// Starts the work on its own thread; a task added to a scheduler is queued with it instead.
        /// With waitDone it also waits and returns whether the task succeeded; otherwise it returns
        /// false only when the task had already started.
        /// </summary>
        public bool Start(bool waitDone)
        {
            lock (gate)
            {
                if (state != AsyncTaskState.None)
                    return false;
            }
            if (scheduler == null)
                Run();
            else
                scheduler.Add(this);
            return !waitDone || WaitDone();
        }

        public AsyncTask Start(ExpectTaskState expectState)
        {
            if (expectState == ExpectTaskState.Running || expectState == ExpectTaskState.ScheduleCompleted)
                Start(expectState == ExpectTaskState.ScheduleCompleted);
            return this;
        }

        /// <summary>
        /// Starts the work on its own thread now, ignoring any scheduler.
        /// </summary>
        public void Run()
        {
            if (StartWorking())
                new Thread(Execute) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Marks the task as running, for work done by its owner rather than on its own thread
        /// (it then ends it with FireCompleted). False when it had already started.
        /// </summary>
        protected bool StartWorking()
        {
            lock (gate)
            {
                if (state != AsyncTaskState.None)
                    return false;
                state = AsyncTaskState.Running;
                ran = true;
            }
            startTime = DateTime.Now;
            watch.Start();
            return true;
        }

        private void Execute()
        {
            bool ok = false;
            try
            {
                OnPreExecute();
                ok = CanContinue && OnWork(workUserState);
            }
            catch (Exception e)
            {
                Error = e;
                if (string.IsNullOrEmpty(ErrorText))
                    ErrorText = e.Message;
            }
            FireCompleted(ok && !cancelled);
        }

        /// <summary>
        /// Called on the task's thread just before OnWork.
        /// </summary>
        protected virtual void OnPreExecute()
        {
        }

        /// <summary>
        /// The work; its result is the task's success.
        /// </summary>
        protected virtual bool OnWork(object workUserState)
        {
            return worker == null || worker(this, workUserState);
        }

        /// <summary>
        /// Cancels the task and its running children. A task that has not begun completes at once,
        /// as failed; a running one is left to see CanContinue turn false.
        /// </summary>
        public virtual void Cancel()
        {
            bool notStarted;
            lock (gate)
            {
                if (state == AsyncTaskState.Completed)
                    return;
                notStarted = state == AsyncTaskState.None;
            }
            IsCancelled = true;
            CancelChildrenTasks();
            if (notStarted)
                FireCompleted(false);
        }

        protected void CancelChildrenTasks()
        {
            IAsyncTask[] running;
            lock (gate)
                running = children.ToArray();
            foreach (IAsyncTask task in running)
                task.Cancel();
        }

        /// <summary>
        /// Completes the task now (if it is not already), even while its work still runs.
        /// </summary>
        public void FireCompleted(bool success)
        {
            FireCompleted(new SyncCompletedEventArgs(this, success));
        }

        public void FireCompleted(SyncCompletedEventArgs e)
        {
            Complete(e);
        }

        /// <summary>
        /// Ends the task with e: only the first call counts. Completed is raised before waiters are
        /// released.
        /// </summary>
        protected virtual void Complete(SyncCompletedEventArgs e)
        {
            lock (gate)
            {
                if (state == AsyncTaskState.Completed)
                    return;
                state = AsyncTaskState.Completed;
                success = e.IsSuccessCompleted;
            }
            watch.Stop();
            try
            {
                if (success && CompleteProgress)
                    OnProgress(100);
                OnCompleted(e);
            }
            finally
            {
                doneEvent.Set();
            }
        }

        public bool WaitDone()
        {
            return WaitDone(Timeout.Infinite);
        }

        /// <summary>
        /// Waits for completion; true only when the task completed successfully in time.
        /// </summary>
        public bool WaitDone(int milliseconds)
        {
            return doneEvent.WaitOne(milliseconds) && success;
        }

        /// <summary>
        /// Waits for completion (-1: no limit); how the task ended, or null when it has not ended in
        /// time.
        /// </summary>
        public AsyncTaskCompletedEventArgs WaitResult(int milliseconds)
        {
            if (!doneEvent.WaitOne(milliseconds))
                return null;
            return new AsyncTaskCompletedEventArgs(this, userState, success, ErrorCode, ErrorText, Result);
        }

        /// <summary>
        /// Sleeps, waking early when the task is cancelled.
        /// </summary>
        public void Sleep(int milliseconds)
        {
            cancelEvent.WaitOne(milliseconds);
        }

        public bool ExecuteTask(IAsyncTask task)
        {
            return ExecuteTask(task, 0);
        }

        /// <summary>
        /// Reports the step (when named), then runs the task as ExecuteTask(task, weight) does.
        /// </summary>
        public bool ExecuteTask(IAsyncTask task, string name, object step, double weight)
        {
            if (!string.IsNullOrEmpty(name))
                OnStepChanging(name, step);
            return ExecuteTask(task, weight);
        }

        public bool ExecuteTask(IAsyncTask task, string name, object step, object value, double weight)
        {
            if (!string.IsNullOrEmpty(name))
                OnStepChanging(step, value, name);
            return ExecuteTask(task, weight);
        }

        /// <summary>
        /// Runs a child task inside this task's work and waits for it; returns whether it
        /// succeeded. The child's progress fills weight of this task's progress, its steps are
        /// reported as this task's, cancelling this task cancels it, and when it fails its error
        /// becomes this task's.
        /// </summary>
        public bool ExecuteTask(IAsyncTask task, double weight)
        {
            return task != null && Track(new IAsyncTask[] { task }, Timeout.Infinite, weight, true);
        }

        public bool WaitTaskDone(IAsyncTask task)
        {
            return WaitTaskDone(task, Timeout.Infinite);
        }

        /// <summary>
        /// Waits for another task, giving up when this one is cancelled; true when it succeeded.
        /// </summary>
        public bool WaitTaskDone(IAsyncTask task, int milliseconds)
        {
            return WaitTaskDone(task, milliseconds, 0);
        }

        /// <summary>
        /// Like WaitTaskDone(task, milliseconds), with the task's progress filling weight of this
        /// task's progress while it is waited for.
        /// </summary>
        protected bool WaitTaskDone(IAsyncTask task, int milliseconds, double weight)
        {
            return Track(new IAsyncTask[] { task }, milliseconds, weight, false);
        }

        /// <summary>
        /// Waits for all the tasks within milliseconds (-1: no limit); true when all succeeded.
        /// </summary>
        protected bool WaitAll(ICollection<IAsyncTask> tasks, int milliseconds)
        {
            return WaitAll(tasks, milliseconds, 0);
        }

        /// <summary>
        /// Like WaitAll(tasks, milliseconds), with the tasks sharing weight of this task's
        /// progress.
        /// </summary>
        protected bool WaitAll(ICollection<IAsyncTask> tasks, int milliseconds, double weight)
        {
            IAsyncTask[] items = new IAsyncTask[tasks.Count];
            tasks.CopyTo(items, 0);
            return items.Length == 0 || Track(items, milliseconds, weight / items.Length, false);
        }

        /// <summary>
        /// Waits for the tasks (or, when execute, starts and waits for the one task), each filling
        /// weight of this task's progress and passing its steps on. An executed task is this task's
        /// child: it is cancelled with it and hands it its error when it fails.
        /// </summary>
        private bool Track(IAsyncTask[] tasks, int milliseconds, double weight, bool execute)
        {
            if (!CanContinue)
            {
                if (execute)
                    tasks[0].Cancel();
                return false;
            }
            double[] percents = new double[tasks.Length];
            ProgressChangedEventHandler[] progressHandlers = new ProgressChangedEventHandler[tasks.Length];
            IAsyncTaskStepEventHandler onStep = delegate(object sender, IAsyncTaskStepEventArgs e)
            {
                OnStepChanged(e);
            };
            lock (gate)
            {
                usedWeight += weight * tasks.Length;
                if (execute)
                    children.Add(tasks[0]);
            }
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                progressHandlers[i] = delegate(object sender, ProgressChangedEventArgs e)
                {
                    lock (percents)
                    {
                        OnProgressIncrement((Percent(e) - percents[index]) * weight);
                        percents[index] = Percent(e);
                    }
                };
                tasks[i].ProgressChanged += progressHandlers[i];
                tasks[i].StepChanged += onStep;
            }
            Stopwatch clock = Stopwatch.StartNew();
            try
            {
                foreach (IAsyncTask task in tasks)
                {
                    AsyncTask child = task as AsyncTask;
                    if (execute && child != null)
                        child.parentTask = this;
                    if (execute)
                        task.Start();
                    int left = milliseconds < 0 ? Timeout.Infinite : (int)Math.Max(0, milliseconds - clock.ElapsedMilliseconds);
                    if (WaitHandle.WaitAny(new WaitHandle[] { task.AsyncWaitHandle, cancelEvent }, left) != 0)
                        break;
                }
            }
            finally
            {
                for (int i = 0; i < tasks.Length; i++)
                {
                    tasks[i].ProgressChanged -= progressHandlers[i];
                    tasks[i].StepChanged -= onStep;
                }
                if (execute)
                {
                    lock (gate)
                        children.Remove(tasks[0]);
                }
            }
            bool ok = true;
            for (int i = 0; i < tasks.Length; i++)
            {
                IAsyncTask task = tasks[i];
                if (!task.IsCompleted)
                {
                    if (execute)
                        task.Cancel();
                    ok = false;
                    continue;
                }
                if (!task.IsSuccessCompleted)
                {
                    ok = false;
                    if (execute)
                    {
                        Error = task.Error;
                        ErrorCode = task.ErrorCode;
                        ErrorText = task.ErrorText;
                    }
                }
                lock (percents)
                {
                    OnProgressIncrement((100 - percents[i]) * weight);
                    percents[i] = 100;
                }
            }
            return ok;
        }

        /// <summary>
        /// Takes a child's error as this task's.
        /// </summary>
        protected void AssignChildTaskResult(SyncCompletedEventArgs e)
        {
            ErrorCode = e.ErrorCode;
            ErrorText = e.ErrorText;
        }

        /// <summary>
        /// Reports progress as a percentage of the whole task.
        /// </summary>
        protected void OnProgress(double percent)
        {
            OnProgress(percent, userState);
        }

        /// <summary>
        /// Reports progress with state as the event's user state.
        /// </summary>
        protected void OnProgress(double percent, object state)
        {
            lock (progressGate)
            {
                CancelableProgressChangedEventArgs e = new CancelableProgressChangedEventArgs(percent, WorkingTime, EstimatingRemainingTime(), state);
                e.ProgressIncrement = percent - lastPercent;
                OnProgress(e);
            }
        }

        protected override void OnProgress(ProgressChangedEventArgs e)
        {
            lastPercent = Percent(e);
            base.OnProgress(e);
        }

        protected void OnProgressIncrement(double increment)
        {
            if (increment == 0)
                return;
            lock (progressGate)
                OnProgress(lastPercent + increment);
        }

        private static double Percent(ProgressChangedEventArgs e)
        {
            CancelableProgressChangedEventArgs args = e as CancelableProgressChangedEventArgs;
            return args != null ? args.HiProgressPercentage : e.ProgressPercentage;
        }

        /// <summary>
        /// A part of the work of the given weight is done: that share of the progress is added.
        /// </summary>
        protected void OnProgressIncrementWeight(double weight)
        {
            lock (gate)
                usedWeight += weight;
            OnProgressIncrement(weight * 100);
        }

        /// <summary>
        /// A step of the given weight is done.
        /// </summary>
        protected void OnStepChanged(double weight)
        {
            OnProgressIncrementWeight(weight);
        }

        /// <summary>
        /// One of StepCount steps is done: it takes an equal share of the weight left.
        /// </summary>
        protected void IncStep()
        {
            double weight;
            lock (gate)
            {
                if (stepIndex >= StepCount)
                    return;
                weight = Math.Max(0, AllocatedWeight - usedWeight) / (StepCount - stepIndex);
                stepIndex++;
            }
            OnProgressIncrementWeight(weight);
        }

        protected void IncStepCount()
        {
            lock (gate)
                StepCount++;
        }

        protected virtual void OnStepChanged(IAsyncTaskStepEventArgs e)
        {
            IAsyncTaskStepEventHandler handler = StepChanged;
            if (handler != null)
                handler(this, e);
        }

        protected void OnStepChanged(string name, object value)
        {
            OnStepChanged(new AsyncTaskStepEventArgs(this, value, name, null));
        }

        protected void OnStepChanged(string name, object value, TaskCompletedStatus status)
        {
            OnStepChanged(new AsyncTaskStepEventArgs(this, value, name, null, string.Empty, status));
        }

        protected void OnStepChanged(string name, object value, int errorCode, string errorText, TaskCompletedStatus status)
        {
            OnStepChanged(new AsyncTaskStepEventArgs(this, value, name, null, errorCode, errorText, status));
        }

        /// <summary>
        /// Reports that the task enters the named step.
        /// </summary>
        public void OnStepChanging(string name, object step)
        {
            OnStepChanged(new AsyncTaskStepEventArgs(this, null, name, step));
        }

        protected void OnStepChanging(string name)
        {
            OnStepChanging(name, null);
        }

        protected void OnStepChanging(object step, object value, string name)
        {
            OnStepChanged(new AsyncTaskStepEventArgs(this, value, name, step));
        }

        /// <summary>
        /// Starts this task's own time estimate: total units at sampleSpeed units a second, plus
        /// extraTime spread over the work.
        /// </summary>
        protected void EstimatingInit(double total, double sampleSpeed, TimeSpan extraTime)
        {
            RemoveEstimatingItem(estimating);
            estimating = new TimeEstimatingItem(total, sampleSpeed, extraTime);
            AddEstimatingItem(estimating);
        }

        protected void EstimatingInit(double total, double sampleSpeed)
        {
            EstimatingInit(total, sampleSpeed, TimeSpan.Zero);
        }

        /// <summary>
        /// Restarts the clock the estimate measures its speed by.
        /// </summary>
        protected void EstimatingStart()
        {
            if (estimating != null)
                estimating.Start();
        }

        protected void EstimatingUpdateAdd(double amount)
        {
            if (estimating != null)
                estimating.UpdateAdd(amount);
        }

        protected void AddEstimatingItem(TimeEstimatingItem item)
        {
            lock (estimatingItems)
                estimatingItems.Add(item);
        }

        protected void RemoveEstimatingItem(TimeEstimatingItem item)
        {
            lock (estimatingItems)
                estimatingItems.Remove(item);
        }

        /// <summary>
        /// The sum of the estimate items' remaining times; TimeSpan.MaxValue when there is no
        /// estimate or one of them is unknown.
        /// </summary>
        public virtual TimeSpan EstimatingRemainingTime()
        {
            lock (estimatingItems)
            {
                if (estimatingItems.Count == 0)
                    return TimeSpan.MaxValue;
                TimeSpan total = TimeSpan.Zero;
                foreach (TimeEstimatingItem item in estimatingItems)
                {
                    TimeSpan time = item.RemainingTime;
                    if (time == TimeSpan.MaxValue)
                        return time;
                    total += time;
                }
                return total;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing a task cancels it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Cancel();
        }
    }
}
