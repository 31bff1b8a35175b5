/*
 * Builds and runs a photo transfer between two devices on top of a shared base task. InitTasks,
 * under a lock on the source photo folder collection, either uses the caller's item list or
 * gathers filtered items from the source folders. It then wraps each item in a
 * PhotoItemTransferTask and totals count and size. OnLoadContent separately totals the filtered
 * photos across every source folder before handing off to the base handler. When isAndoridToIOS is
 * set, OnItemFilter keeps only non-empty files whose extension matches one the destination photo
 * manager supports.
 */
namespace ZALRELIN.Device.Transfer
{
	using System;
	using System.Drawing;
	using System.Collections;

	using ZALRELIN.Device;

	using WUL.Localization;

	public class PhotosTransferTask : BasePhotosTransferTask
	{
		public PhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, TransferContentType.Photos, options, completed, userState)
		{
			this.Name = ML.GetText("INF_BACKUP_PHOTO", "Photos");
		}

		/// <summary>
		/// Passing null items makes InitTasks build the list from the source folders when it runs.
		/// </summary>
		public PhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState) { }

		/// <summary>
		/// progress에서 데이터 전송 시작 전에 대상 장치 (PC,휴대폰)에 파일 쓰기 전처리를 한다
		/// </summary>
		/// <param name="purpose">분석 다운로드, 실데이터 다운로드 목적</param>
		protected override IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			// destDevice
			if (this.DestContentManager is IMobilePrepareSaveSync)
			{
                // Only a destination content manager implementing IMobilePrepareSaveSync gets a
                // preparation step, and the state passed on is the fixed string "LoadCameraVideo",
                // not this method's userState.
                return ((IMobilePrepareSaveSync)this.DestContentManager).PrepareSave(purpose, completed, "LoadCameraVideo");
			}
			else
            {
				return null;
            }
		}

        protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
        {

            if (this.isAndoridToIOS)
            {
                foreach (string extTemp in this.destDevice.PhotoManager.SupportFileExtensions)
                {
                    // The match is a substring test on the lowercased extension, so a supported
                    // entry matches any extension containing it, and the first match ends the
                    // loop.
                    if (sourceMedia.Extension.ToLower().Contains(extTemp))
                    {
                        // Zero-byte files are rejected even when their extension is supported.
                        if (sourceMedia.Size == 0)
                            return false;
                        return true;
                    }
                }
                // No supported extension matched, so the item is excluded.
                return false;
            }
            else
                return true;
        }

        #region Private Procedures

        /// <summary>
        /// 전송해야 할 항목을 등록한다
        /// </summary>
        protected override void InitTasks()
        {
            // Locking SyncRoot keeps the folder collection stable while items are gathered and
            // tasks are created.
            lock (sourceDevice.PhotoManager.Folders.SyncRoot)
            {
                // 작업 목록을 초기화 한다
                this.Tasks.Clear();

                if (this.transferItems == null)
                {
                    ArrayList list = new ArrayList();
                    foreach (IPhotoFolder folder in sourceDevice.PhotoManager.Folders)
                    {
                        // 장치 폴더와 (삭제 항목 전송이 아니면) 삭제된 폴더는 제외한다
                        if (this.TransferDeleted || folder.Category != MediaFolderCategory.Deleted)
                        {
                            // Device folders are always skipped, and Deleted folders are included
                            // only when TransferDeleted is true.
                            if (folder.Category != MediaFolderCategory.Device)
                            {
                                foreach (IPhoto file in folder.Items)
                                {
                                    if (this.OnItemFilter(file, ContentFilterKind.Count))
                                    {
                                        list.Add(file);
                                    }
                                }
                            }
                        }
                    }
                    // Storing the built list means a later call enumerates it directly instead of
                    // rescanning the folders.
                    transferItems = list;
                }

                long size = 0;

                // 개별 파일 전송과 관련된 이벤트 핸들러를 등록한다
                foreach (IPhoto file in transferItems)
                {
                    PhotoItemTransferTask task = new PhotoItemTransferTask(sourceDevice, destDevice, file, TransferContentType.Photos, Options);
                    this.Tasks.Add(task);
                    // transferSize sums the queued items, so three photos of 1, 2 and 3 bytes give
                    // 6.
                    size += file.Size;
                }

                // 전체 작업 개수와 크기를 구한다
                this.transferCount = this.Tasks.Count;
                this.transferSize = size;
            }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            lock (sourceDevice.PhotoManager.Folders.SyncRoot)
            {
                this.cloudContentCount = 0;
                int count = 0;
                long size = 0;

                // 콘텐츠 개수와 크기를 구한다 - 목표 장치 보다 원본 파일의 Size는 신뢰할 수 있어야 보다 정확한 저장 공간 검사가 가능하다
                // - 작업 대상 항목은 아니지만 원본 파일의 저장 공간을 검토하는 것이 필요하다
                foreach (IPhotoFolder folder in sourceDevice.PhotoManager.Folders)
                {
                    // Unlike InitTasks, this scan includes Device and Deleted folders, so
                    // contentCount can be larger than transferCount.
                    foreach (IPhoto file in folder.Items)
                    {
                        if (this.OnItemFilter(file, ContentFilterKind.Count))
                        {
                            size += file.Size;
                            count++;
                        }
                        
                    }
                }

                this.contentCount = count;
                this.contentSize = size;
            }

            // Runs after the lock is released and contentCount and contentSize have been stored.
            base.OnLoadContent(sender, e);
        }

        /// <summary>
        /// <para>사진 항목을 전송한다</para>
        /// <para>전송이 완료되면 true를 반환한다</para>
        /// </summary>
        protected override bool Transfer()
        {
            return DoTransfer();
        }
        #endregion
    }
}
