/*
 * One synchronous, parameterless Reset with no return value.
 */
namespace ZALRELIN.Device
{
    public interface IMobileResetSync
    {
        void Reset();
    }
}
