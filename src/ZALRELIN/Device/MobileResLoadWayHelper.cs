namespace ZALRELIN.Device
{
    public static class MobileResLoadWayHelper
    {
        /// <summary>
        /// True when no way is asked for (any way will do) or the ways asked for include way.
        /// </summary>
        public static bool IsUnknownOrInclude(MobileResLoadWay loadWay, MobileResLoadWay way)
        {
            return loadWay == MobileResLoadWay.Unknown || (loadWay & way) == way;
        }
    }
}
