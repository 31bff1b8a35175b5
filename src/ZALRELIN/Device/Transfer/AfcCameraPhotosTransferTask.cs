/*
 * Two task types narrow the photo transfer to camera content. Both accept only plain photo, photo
 * stream and camera folders; one keeps photos and the other keeps videos. Each passes its own
 * content type to the base and sets a localized name. Each has a shorter constructor that passes
 * null transfer items to the full one.
 */
using System.Collections;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
	public class AfcCameraPhotosTransferTask : AfcPhotosTransferTask
	{
		public AfcCameraPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, TransferContentType.CameraPhotos, options, completed, userState)
		{
			base.Name = ML.GetText("INF_BACKUP_CAMERAPHOTOS", "Camera Photos");
		}

		/// <summary>
		/// AfcPhotosTransferTask.OnLoadContent builds the queue from the device's photo folders
		/// either way, so null items still yield a full queue.
		/// </summary>
		public AfcCameraPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState)
		{
		}

		/// <summary>
		/// Only photos are taken, even from folders that also hold videos.
		/// </summary>
		protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
		{
			// OnLoadContent checks this only for items in folders that pass OnFolderFilter, so the
			// two filters together decide what is counted and queued.
			return sourceMedia.MediaType == MediaType.Photo;
		}

		/// <summary>
		/// Limited to plain photo, photo stream and camera folders; other albums are skipped so the
		/// same item is not taken twice.
		/// </summary>
		protected override bool OnFolderFilter(IPhotoFolder sourceFolder)
		{
			// A null folder is rejected before its category is read.
			return sourceFolder != null && (sourceFolder.Category == MediaFolderCategory.Photo || sourceFolder.Category == MediaFolderCategory.AlbumPhotoStream || sourceFolder.Category == MediaFolderCategory.PhotoCamera);
		}
	}
	public class AfcCameraVideosTransferTask : AfcPhotosTransferTask
	{
		public AfcCameraVideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, TransferContentType.CameraVideos, options, completed, userState)
		{
			base.Name = ML.GetText("INF_BACKUP_CAMERAPHOTOS", "Camera Videos");
		}

		public AfcCameraVideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState)
		{
		}

		/// <summary>
		/// Uses the same folders as camera photos but keeps only videos.
		/// </summary>
		protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
		{
			// Photos and other media types in these folders are skipped here, so they are neither
			// counted nor pulled by this task.
			return sourceMedia.MediaType == MediaType.Video;
		}

		protected override bool OnFolderFilter(IPhotoFolder sourceFolder)
		{
			return sourceFolder != null && (sourceFolder.Category == MediaFolderCategory.Photo || sourceFolder.Category == MediaFolderCategory.AlbumPhotoStream || sourceFolder.Category == MediaFolderCategory.PhotoCamera);
		}
	}
}
