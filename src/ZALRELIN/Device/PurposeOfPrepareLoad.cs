/*
 * Why a load is being prepared: a plain load, a restore, a transfer, or cleanup.
 */
namespace ZALRELIN.Device
{
    public enum PurposeOfPrepareLoad
    {
        Load = 0,
        RestoreLoad = 1,
        Transferring = 2,
        Cleanup = 3,
    }
}
