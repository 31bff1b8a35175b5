using System;

namespace ZALRELIN.Device
{
    public static class IMobilePrepareSaveSyncHelper
    {
        public static IAsyncTask PrepareSave(this IMobilePrepareSaveSync sync, PurposeOfPrepareSave purpose)
        {
            return sync.PrepareSave(purpose, null, null);
        }

        /// <summary>
        /// What a manager prepares before a transfer's save: nothing for a plain save, a load
        /// (unless loaded) for one that compares with what it holds, a clear for one that clears.
        /// </summary>
        public static IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, bool loaded, Func<SyncCompletedHandler, object, IAsyncTask> load,
            Func<SyncCompletedHandler, object, IAsyncTask> clear, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.SavingContent:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.ComparingContentItem:
                    return loaded ? new DummyAsyncTask(true, completed, userState) : load(completed, userState);
                case PurposeOfPrepareSave.ClearingDestAll:
                    return clear(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("purpose");
            }
        }
    }
}
