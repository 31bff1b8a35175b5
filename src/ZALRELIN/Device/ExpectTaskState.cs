namespace ZALRELIN.Device
{
    /// <summary>
    /// What Start(ExpectTaskState) leaves the task in. None and Ignore start nothing (the caller
    /// runs the task, usually through ExecuteTask); Running starts it on its own thread;
    /// ScheduleCompleted runs it and returns once it has completed.
    /// </summary>
    public enum ExpectTaskState
    {
        None,
        Ignore,
        Running,
        ScheduleCompleted
    }
}
