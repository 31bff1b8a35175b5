namespace ZALRELIN.Device
{
    /// <summary>
    /// Statistics loads in the form of the other loads; statistics are always read again.
    /// </summary>
    public static class IMobileStatisticsHelper
    {
        public static IAsyncTask LoadStat(this IMobileStatistics stat, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
        {
            return stat.LoadStat(completed, userState);
        }

        public static IAsyncTask LoadStat(this IMobileWayStatistics stat, SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return stat.LoadStat(loadWay, completed, userState);
        }
    }
}
