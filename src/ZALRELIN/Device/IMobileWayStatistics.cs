/*
 * Adds a LoadStat overload taking a MobileResLoadWay to IMobileStatistics.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobileWayStatistics : IMobileStatistics
    {
        IAsyncTask LoadStat(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState);
    }
}
