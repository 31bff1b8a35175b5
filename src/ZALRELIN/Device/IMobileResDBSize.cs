/*
 * One read-only long, DBSize, for a resource's database size.
 */
namespace ZALRELIN.Device
{
    public interface IMobileResDBSize
    {
        long DBSize { get; }
    }
}
