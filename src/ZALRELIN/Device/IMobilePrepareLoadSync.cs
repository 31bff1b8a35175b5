/*
 * Async pre-load check chosen by a PurposeOfPrepareLoad, returning an IAsyncTask.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobilePrepareLoadSync
    {
        IAsyncTask CheckLoad(PurposeOfPrepareLoad purpose, SyncCompletedHandler completed, object userState);
    }
}
