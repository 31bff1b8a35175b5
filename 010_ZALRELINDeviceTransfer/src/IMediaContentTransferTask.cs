namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A content task that moves media files; it counts the files it cannot move.
    /// </summary>
    public interface IMediaContentTransferTask : IContentTransferTask
    {
        int DRMContentCount { get; }

        int CloudContentCount { get; }
    }
}
