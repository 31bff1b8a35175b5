using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A content task whose files AfcPerformTransferTask pulls from an iOS source into
    /// TargetFileDir, telling it of each file through OnAfcItemCompleted.
    /// </summary>
    public interface IAfcTransferTask : IContentTransferTask
    {
        Dictionary<IMedia, IAfcTransferTask> AfcPath2TaskDict { get; }

        string TargetFileDir { get; }

        void OnAfcItemCompleted(object sender, SyncItemCompletedEventArgs e);
    }
}
