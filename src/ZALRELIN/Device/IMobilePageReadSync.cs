/*
 * Async load taking a page size, a per-page handler and a completion handler.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobilePageReadSync
    {
        IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState);
    }
}
