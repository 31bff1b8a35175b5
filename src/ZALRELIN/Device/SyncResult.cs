namespace ZALRELIN.Device
{
    /// <summary>
    /// The outcome a sync reports; the builds name success in several ways, all aliases of Success.
    /// </summary>
    public enum SyncResult
    {
        Success = 0,
        Fail,

        Succeed = Success,
        Successful = Success,
        SyncOK = Success,
        Completed = Success,
        Failure = Fail,
    }
}
