using System.Collections;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves what the camera took: the items of the camera folders whose file is on the device
    /// (an iOS photo kept only in iCloud is counted apart, as cloud content).
    /// </summary>
    public abstract class CameraContentTransferTask : BasePhotosTransferTask
    {
        public CameraContentTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {
        }

        protected override bool OnFolderFilter(IPhotoFolder sourceFolder)
        {
            return sourceFolder != null && (sourceFolder.Category == MediaFolderCategory.Camera
                || sourceFolder.Category == MediaFolderCategory.Photo || sourceFolder.Category == MediaFolderCategory.AlbumPhotoStream);
        }

        /// <summary>
        /// True when the item's file is on the device, so it can be moved.
        /// </summary>
        protected override bool CheckCloudFileExists(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            IIOSPhoto photo = sourceMedia as IIOSPhoto;
            return photo == null || (photo.PhotoState & IOSPhotoStates.ExistenceOriginal) == IOSPhotoStates.ExistenceOriginal;
        }
    }
}
