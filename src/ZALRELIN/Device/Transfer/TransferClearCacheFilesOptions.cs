using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Which cache folders ClearTransferCacheFilesTask deletes; Default is all of them.
    /// </summary>
    [Flags]
    public enum TransferClearCacheFilesOptions
    {
        Default = 0,
    }
}
