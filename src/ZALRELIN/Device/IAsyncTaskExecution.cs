namespace ZALRELIN.Device
{
    /// <summary>
    /// What the work of a task may use: run child tasks, wait, sleep and report steps, all of it
    /// ending early once the task is cancelled.
    /// </summary>
    public interface IAsyncTaskExecution
    {
        bool IsCancelled { get; }

        bool ExecuteTask(IAsyncTask task);

        bool WaitTaskDone(IAsyncTask task, int milliseconds);

        void Sleep(int milliseconds);

        void OnStepChanging(string name, object step);
    }
}
