/*
 * Pairs a read-only StatItem with an async LoadStat taking a completion callback.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobileStatistics
    {
        IStatItem StatItem { get; }

        IAsyncTask LoadStat(SyncCompletedHandler completed, object userState);
    }
}
