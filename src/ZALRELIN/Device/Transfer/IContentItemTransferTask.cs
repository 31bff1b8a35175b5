namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The task that moves one item of a content task.
    /// </summary>
    public interface IContentItemTransferTask : IMobileTransferTask
    {
        long ContentSize { get; }
    }
}
