namespace ZALRELIN.Device
{
    /// <summary>
    /// Outcome of a task, also carried by step events. InProcess is the value while it runs.
    /// </summary>
    public enum TaskCompletedStatus
    {
        InProcess,
        Success,
        Failed,
        Sync_Messages,
        Succeed = Success,
        Successed = Success,
        Completed = Success
    }
}
