using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// BlockedNumbers.list, the copy of the blocked numbers on the phone's transfer folder.
    /// </summary>
    class BlockedCallContent
    {
        public BlockedCallItemRecord[] items;
    }
}
