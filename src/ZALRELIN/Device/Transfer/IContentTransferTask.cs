using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The task that moves one kind of content: it checks, loads and prepares both devices, then
    /// moves the items. The short forms of its calls are in IContentTransferTaskHelper.
    /// </summary>
    public interface IContentTransferTask : IMobileTransferTask
    {
        TransferContentType ContentType { get; }

        IMobileResManager SourceContentManager { get; }

        bool CanContinue { get; }

        bool HasLoaded { get; }

        int ContentCount { get; }

        long ContentSize { get; }

        int TransferCount { get; }

        long TransferSize { get; }

        int ProcessedCount { get; }

        long ProcessedSize { get; }

        int SucceededCount { get; }

        long SucceededSize { get; }

        int DuplicatedCount { get; }

        bool CanLoad();

        bool CanSave();

        bool SourceHaveLoadWays(MobileResLoadWays loadWays);

        /// <summary>
        /// beforeAll: the check runs for every task before any of them moves content.
        /// </summary>
        IAsyncTask CheckLoad(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState);

        IAsyncTask CheckSave(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState);

        IAsyncTask PrepareSave(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState);

        IAsyncTask LoadContent(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState);

        bool LoadContent(SyncLoadKind loadKind, MobileResLoadWay loadWay, double weight);

        IAsyncTask LoadCount(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState);

        IAsyncTask LoadDestContent(SyncLoadKind loadKind, MobileResLoadWay loadWays, SyncCompletedHandler completed, object userState);

        IAsyncTask Cleanup(ExpectTaskState expectState, SyncCompletedHandler completed, object userState);

        void EstimatingInit();

        TimeSpan EstimatingRemainingTime();
    }
}
