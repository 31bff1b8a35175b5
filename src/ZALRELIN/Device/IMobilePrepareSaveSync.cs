/*
 * Pre-save steps: PrepareSave and CheckSave take the same PurposeOfPrepareSave, completion handler
 * and user state, each returning an IAsyncTask to track.
 */
using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobilePrepareSaveSync
    {
        [Obsolete]
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);

        IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState);

        IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState);
    }
}
