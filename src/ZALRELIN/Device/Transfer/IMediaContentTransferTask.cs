namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A content task that moves media files; it counts the files it cannot move
    /// (DRM-protected, kept only in iCloud).
    /// </summary>
    public interface IMediaContentTransferTask : IContentTransferTask
    {
    }
}
