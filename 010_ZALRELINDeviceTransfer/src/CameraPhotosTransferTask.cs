using System;
using System.Collections;

using ZALRELIN.Configuration;
using ZALRELIN.Device;
using WUL.Localization;


namespace ZALRELIN.Device.Transfer
{
    public class CameraPhotosTransferTask : CameraContentTransferTask
    {
        public CameraPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.CameraPhotos,
                options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CAMERAPHOTOS", "Camera Photos");
        }

        public CameraPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            return sourceMedia.MediaType == MediaType.Photo;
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
                                targetPhoto, TransferContentType.CameraPhotos, this.Options);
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
