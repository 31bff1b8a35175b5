using System;
using System.ComponentModel;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A whole transfer between two devices, made of one content task per kind of content.
    /// </summary>
    public interface IMobileDeviceTransferTask : IMobileTransferTask
    {
        TransferContentType TaskContents { get; }

        int TotalTransferCount { get; }

        long TotalTransferSize { get; }

        int TotalSucceededCount { get; }

        long TotalSucceededSize { get; }

        int TotalDuplicatedCount { get; }

        IAsyncTask ClearCacheFiles(ExpectTaskState expectState, TransferClearCacheFilesOptions options, SyncCompletedHandler completed, object userState);

        event ProgressChangedEventHandler LoadProgressChanged;
    }
}
