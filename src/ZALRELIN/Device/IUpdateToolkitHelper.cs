using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IRestoreFactorySettings
    {
        IAsyncTask RestoreFactory(RestoreFactoryOptions options, SyncCompletedHandler completed, object userState);
    }

    /// <summary>
    /// Not a flags enum; Live being 1 does not combine with the other values.
    /// </summary>
    public enum IOSPhotoFileType
    {
        Original = 0,

        Live = 0x01,
        OriginalOrJPEG = 0x02,
        AdjustmentOrOriginal = 0x03,
        /// <summary>
        /// The edited (altered) image, with its video for a live photo; no fallback to the
        /// original, so callers check for null.
        /// </summary>
        AlterImageAndVideo = 0x04,
    }

    /// <summary>
    /// Flags: states combine, for example Live with HDR gives 0x0A.
    /// </summary>
    [Flags]
    public enum IOSPhotoStates
    {
        None = 0,

        Adjustment = 0x01,
        Live = 0x02,
        HEIF = 0x04,
        HDR = 0x08,
        Portrait = 0x10,
        Favorited = 0x20,
        BurstCover = 0x40,
        Raw = 0x80,
        IsBurstHandled = 0x100,
        /// <summary>
        /// The original file is on the device, not only in iCloud.
        /// </summary>
        ExistenceOriginal = 0x200,

        /// <summary>
        /// GalleryAvailable and HasAdjustments: the edited file is there; BurstPhotoCover: the
        /// shot that stands for its burst.
        /// </summary>
        GalleryAvailable = Adjustment,
        HasAdjustments = Adjustment,
        BurstPhotoCover = BurstCover,
        Adjusted = Adjustment,
        LivePhoto = Live,
        Heic = HEIF,
    }
}
