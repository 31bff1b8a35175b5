/*
 * Transfers camera content restricted to video items: the constructors fix the content type to
 * CameraVideos and set a localized task name with an English fallback.
 */
using System;
using System.Collections;

using ZALRELIN.Configuration;
using ZALRELIN.Device;
using WUL.Localization;


namespace ZALRELIN.Device.Transfer
{
    public class CameraVideosTransferTask : CameraContentTransferTask
    {
        public CameraVideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.CameraVideos,
                options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CAMERAVIDEOS", "Camera Videos");
        }

        /// <summary>
        /// Passes null for the item collection and leaves the choice of items to the base class.
        /// </summary>
        public CameraVideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        /// <summary>
        /// Ignores kind, so the same video-only rule decides both what is counted and what is
        /// transferred.
        /// </summary>
        protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            return sourceMedia.MediaType == MediaType.Video;
        }
    }
}
