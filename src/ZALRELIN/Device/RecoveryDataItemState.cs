/*
 * Recovery state of an item; AllRecovered, 0x7, is the bit union of Recovered 1, FailRecovered 2
 * and RecycleBin 4.
 */
namespace ZALRELIN.Device
{
    public enum RecoveryDataItemState
    {
        Normal = 0,
        Recovered = 1,
        FailRecovered = 2,
        RecycleBin = 4,
        AllRecovered = 0x7,
    }
}
