using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// An item task that moves a media file, converting it when the destination needs that.
    /// </summary>
    public interface IFileMediaItemTransferTask : IContentItemTransferTask
    {
        bool NeedConvert { get; }

        TimeSpan ConvertElapsedTime { get; }
    }
}
