/*
 * Adds a Load overload taking a MobileResLoadWay to IMobileReadSync.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobileWayReadSync : IMobileReadSync
    {
        IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState);
    }
}
