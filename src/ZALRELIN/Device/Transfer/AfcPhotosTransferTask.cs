/*
 * Photo variant of the AFC transfer task. While loading, it walks the photo folders under their
 * SyncRoot lock and filters folders and items. It makes duplicate titles unique and registers each
 * item for the pull scheduler. A successful pull of a .HEIC file is deferred when ConvertOnDemand
 * is set; OnWork converts those files to JPEG before the base OnWork waits for media scanning.
 * Other successes go straight to the scanner. Failures are recorded, and those whose source path
 * starts with PhotoData are counted in cloudContentCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using ZALRELIN.Device.IOS.Protocols;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
	public class AfcPhotosTransferTask : AfcBaseTransferTask
	{
		/// <summary>
		/// Destination paths of pulled HEIC files, collected by OnAfcItemCompleted and converted in
		/// OnWork.
		/// </summary>
		private List<string> heicPaths = new List<string>();

		public override IMobileResManager SourceContentManager
		{
			get
			{
				return sourceDevice.PhotoManager;
			}
		}

		public override IMobileResManager DestContentManager
		{
			get
			{
				return destDevice.PhotoManager;
			}
		}

		public AfcPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, TransferContentType.Photos, options, completed, userState)
		{
			base.Name = ML.GetText("INF_BACKUP_PHOTO", "Photos");
		}

		public AfcPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
		{
		}

		public AfcPhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState)
		{
		}

		/// <summary>
		/// The default accepts any non-null folder; subclasses can override it to skip folders.
		/// </summary>
		protected virtual bool OnFolderFilter(IPhotoFolder sourceFolder)
		{
			return sourceFolder != null;
		}

		protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
		{
			lock (sourceDevice.PhotoManager.Folders.SyncRoot)
			{
				// Reset on each load and incremented by failed pulls in OnAfcItemCompleted.
				cloudContentCount = 0;
				Dictionary<string, IMedia> itemsByTitle = new Dictionary<string, IMedia>();
				long size = 0L;
				int count = 0;
				foreach (IPhotoFolder folder in sourceDevice.PhotoManager.Folders)
				{
					if (!OnFolderFilter(folder))
					{
						continue;
					}
					foreach (IPhoto item in folder.Items)
					{
						if (OnItemFilter(item, ContentFilterKind.Count))
						{
							count++;
							size += item.Size;
							// Same renaming as for music: a second and third Beach become Beach(0)
							// and Beach(1).
							if (itemsByTitle.ContainsKey(item.Title))
							{
								int suffix = 0;
								string uniqueTitle = item.Title + "(" + suffix + ")";
								while (itemsByTitle.ContainsKey(uniqueTitle))
								{
									suffix++;
									uniqueTitle = item.Title + "(" + suffix + ")";
								}
								item.Title = uniqueTitle;
							}
							itemsByTitle[item.Title] = item;
							afcPath2TaskDict[item] = this;
						}
					}
				}
				contentCount = count;
				contentSize = size;
			}
			transferCount = contentCount;
			base.OnLoadContent(sender, e);
		}

		/// <summary>
		/// A path such as dir/a.HEIC is converted to the temporary dir/a.HEIC0.jpg, which first
		/// replaces any stale copy. On success, the HEIC is deleted and the JPEG moved to
		/// dir/a.HEIC.jpg. Deferred items were not reported when their pull finished, so each one
		/// is reported here as succeeded or failed. Queuing the JPEGs before the base OnWork lets
		/// its scanner wait and final pass include them.
		/// </summary>
		protected override bool OnWork(object workUserState)
		{
			if (heicPaths.Count > 0)
			{
				foreach (string heicPath in heicPaths)
				{
					string tempJpegPath = heicPath + "0.jpg";
					if (File.Exists(tempJpegPath))
					{
						File.Delete(tempJpegPath);
					}
					Loger.Warn("<AfcPhotosTransferTask> HEIFToJpeg:" + heicPath);
					if (global::ZALRELIN.Conversion.HEIF.ConvertToJpeg(heicPath, tempJpegPath, forceExit: false))
					{
						File.Delete(heicPath);
						File.Move(tempJpegPath, heicPath + ".jpg");
						mediaScannerTask.AddScannerFile(heicPath + ".jpg");
						this.OnItemCompleted(this, new SyncCompletedEventArgs(null, SyncResult.Succeed, 0, ""));
					}
					else
					{
						isAllSuccess = false;
						this.OnItemCompleted(this, new SyncCompletedEventArgs(null, SyncResult.Fail, 1, "HEIF.ConvertToJpeg error"));
					}
				}
			}
			return base.OnWork(workUserState);
		}

		public override void OnAfcItemCompleted(object sender, SyncItemCompletedEventArgs e)
		{
			try
			{
				AFCFileService.ReceiveItem receiveItem = sender as AFCFileService.ReceiveItem;
				if (receiveItem != null)
				{
					Loger.Info("<AfcPhotosTransferTask> " + receiveItem.sourcePath + "," + receiveItem.destPath);
					if (e.IsSuccessCompleted)
					{
						// Upper-casing first makes the .HEIC match case-insensitive.
						if (ConvertOnDemand && receiveItem.destPath.ToUpper().EndsWith(".HEIC"))
						{
							heicPaths.Add(receiveItem.destPath);
						}
						else
						{
							mediaScannerTask.AddScannerFile(receiveItem.destPath);
							this.OnItemCompleted(sender, new SyncCompletedEventArgs(null, e.Result, e.ErrorCode, e.ErrorText));
						}
					}
					else
					{
						AssignChildTaskResult(e);
						if (receiveItem.sourcePath.StartsWith("PhotoData"))
						{
							cloudContentCount++;
						}
						Loger.Error("<AfcPhotosTransferTask> error: " + e.ErrorText + ",src:" + receiveItem.sourcePath + "," + receiveItem.destPath);
						isAllSuccess = false;
						this.OnItemCompleted(sender, new SyncCompletedEventArgs(null, e.Result, e.ErrorCode, e.ErrorText));
					}
				}
			}
			catch (Exception ex)
			{
				Loger.WriteLine("OnAfcItemCompleted failed: ", ex);
			}
		}
	}
}
