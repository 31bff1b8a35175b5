/*
 * Read-only MobileResLoadWays; IMobileWayReadSync.Load takes a single MobileResLoadWay.
 */
namespace ZALRELIN.Device
{
    public interface IMobileResLoadWay
    {
        MobileResLoadWays LoadWays { get; }
    }
}
