namespace ZALRELIN.Device
{
    /// <summary>
    /// Where a task is in its life: not yet run, working, or finished (done, failed or cancelled).
    /// </summary>
    public enum AsyncTaskState
    {
        None,
        Running,
        Completed
    }
}
