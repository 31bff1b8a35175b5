using System.Collections;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves what the camera took: the items of the camera folders whose file is on the device
    /// (an iOS photo kept only in iCloud is counted apart, as cloud content). The photos and the
    /// videos tasks differ only in their content type and in which items their filter takes.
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

        protected override void InitTasks()
        {
            object syncRoot = sourceDevice.PhotoManager.Folders.SyncRoot;
            System.Threading.Monitor.Enter(syncRoot);

            try
            {
                this.Tasks.Clear();

                int count = 0;
                long size = 0;
                foreach (IPhotoFolder sourceFolder in sourceDevice.PhotoManager.Folders)
                {
                    if (!OnFolderFilter(sourceFolder))
                    {
                        continue;
                    }

                    foreach (IPhoto targetPhoto in sourceFolder.Items)
                    {
                        if (OnItemFilter(targetPhoto,ContentFilterKind.InitTask)
                            && CheckCloudFileExists(targetPhoto,ContentFilterKind.InitTask))
                        {
                            PhotoItemTransferTask task = new PhotoItemTransferTask(sourceDevice, destDevice,
                                targetPhoto, this.contentType, this.Options);
                            this.Tasks.Add(task);

                            count++;
                            size += targetPhoto.Size;
                        }
                    }
                }

                this.transferCount = count;
                this.transferSize = size;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            object syncRoot = sourceDevice.PhotoManager.Folders.SyncRoot;
            System.Threading.Monitor.Enter(syncRoot);

            try
            {
                int cloudCount = 0;

                int count = 0;
                long size = 0;

                foreach (IPhotoFolder sourceFolder in sourceDevice.PhotoManager.Folders)
                {
                    if (!OnFolderFilter(sourceFolder))
                    {
                        continue;
                    }

                    foreach (IPhoto targetPhoto in sourceFolder.Items)
                    {
                        if (OnItemFilter(targetPhoto,ContentFilterKind.Count))
                        {
                            if (CheckCloudFileExists(targetPhoto,ContentFilterKind.Count))
                            {
                                count++;
                                size += targetPhoto.Size;
                            }
                            else
                            {
                                cloudCount++;
                            }
                        }
                    }
                }

                this.contentCount = count;
                this.contentSize = size;
                this.cloudContentCount = cloudCount;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }

            base.OnLoadContent(sender, e);
        }

        protected override bool Transfer()
        {
            return DoTransfer();
        }
    }
}
