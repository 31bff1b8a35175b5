using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// What the photos of one destination folder share while they are moved: the photos there by
    /// key and by name (the names taken), the item tasks by source photo, and the bursts seen.
    /// </summary>
    internal class TransferPhotoArgs
    {
        public Dictionary<string, IPhoto> skipDuplicateDict;
        public Dictionary<string, IPhoto> fileNameDict;
        public Dictionary<IPhoto, PhotoItemTransferTask> photoTaskDict;
        /// <summary>
        /// Null unless the destination is a HUAWEI phone, which names the shots of a burst alike.
        /// </summary>
        public Dictionary<string, BurstPhotoInfo> burstDict;
        public bool isTransferToHuawei;
    }
}
