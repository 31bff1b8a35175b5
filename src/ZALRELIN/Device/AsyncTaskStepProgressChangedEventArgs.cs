namespace ZALRELIN.Device
{
    public delegate void IAsyncTaskStepProgressChangedEventHandler(object sender, AsyncTaskStepProgressChangedEventArgs e);

    /// <summary>
    /// Progress within one named step.
    /// </summary>
    public class AsyncTaskStepProgressChangedEventArgs : AsyncTaskStepEventArgs
    {
        public AsyncTaskStepProgressChangedEventArgs(IAsyncTask task, string name, object step, double progressPercentage, object value)
            : base(task, value, name, step)
        {
            ProgressPercentage = progressPercentage;
        }

        public double ProgressPercentage { get; private set; }
    }
}
