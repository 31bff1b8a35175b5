using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// How a transfer treats the destination and its own work; TransferTask and MultiTransferTask
    /// read each flag through a property of the same name.
    /// </summary>
    [Flags]
    public enum TransferOptions
    {
        None = 0,
        /// <summary>
        /// Clear the destination's content of the kind before saving.
        /// </summary>
        ClearDest = 0x01,
        /// <summary>
        /// Merge an item into an equal one on the destination instead of adding it.
        /// </summary>
        Merge = 0x02,
        SkipDuplicate = 0x04,
        /// <summary>
        /// Convert media the destination does not support into a format it does.
        /// </summary>
        ConvertOnDemand = 0x08,
        TransferThumbnail = 0x10,
        ParallelTransfer = 0x20,
        /// <summary>
        /// Move items of deleted folders (recently deleted photos) too.
        /// </summary>
        TransferDeleted = 0x40,
        /// <summary>
        /// Load the content before moving it, to weight the tasks and estimate the time left.
        /// </summary>
        EstimateRemaining = 0x80,
        ClearCacheFilesOnSuccess = 0x100,
        ClearCacheFilesOnCompleted = 0x200,
    }
}
