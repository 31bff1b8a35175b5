using System.Collections;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A content task that moves files: its time and its items' weights go by size.
    /// </summary>
    public abstract class FileContentTransferTask : ContentTransferTask
    {
        public FileContentTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {
            estimatingMode = ContentEstimatingMode.Size;
        }
    }
}
