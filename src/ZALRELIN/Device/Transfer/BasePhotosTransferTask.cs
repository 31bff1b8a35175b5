/*
 * Copies photos folder by folder from the source device's photo manager to the destination's, then
 * rebuilds favorite folders on the destination. DoTransfer locks the destination folder collection
 * and calls TransferFolders. For each accepted source folder, TransferFolders picks or creates a
 * destination folder, builds lookup tables of photos already there and hands each filtered photo
 * to its prebuilt PhotoItemTransferTask, one at a time or in parallel. TransferPhoto records each
 * copied photo in photoDict under the source photo's Id. TransferFavorites then uses photoDict and
 * libraryFolderId to map favorite membership and cover images onto destination ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;

using ZALRELIN.Device.Transfer;

using WUL.Localization;
using System.Diagnostics;

namespace ZALRELIN.Device.Transfer
{
    public class BasePhotosTransferTask : FileMediaContentTransferTask
    {
        public BasePhotosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {        
        }

        /// <summary>
        /// Accepts any non-null folder. Both OnPrepareSave and TransferFolders call it, so an
        /// override changes both which destination photos are counted and which source folders are
        /// copied.
        /// </summary>
        protected virtual bool OnFolderFilter(IPhotoFolder sourceFolder)
        {
            return sourceFolder != null;
        }

        /// <summary>
        /// Counts destination photos that pass both the folder filter and OnItemFilter with the
        /// Count kind, and stores the total in destExitCount before the base runs. Example: two
        /// accepted folders holding 3 and 5 matching photos give 8.
        /// </summary>
        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;

            IPhotoManager destMngr = destDevice.PhotoManager;

            foreach (IPhotoFolder folder in destMngr.Folders)
            {
                if (OnFolderFilter(folder))
                {
                    foreach (IPhoto photo in folder.Items)
                    {
                        if (OnItemFilter(photo, ContentFilterKind.Count))
                        {
                            count++;
                        }
                    }
                }
            }

            destExitCount = count;

            base.OnPrepareSave(sender, e);
        }

        protected override bool Transfer()
        {
            return DoTransfer();
        }

        /// <summary>
        /// Sets the Huawei flag before the transfer, because TransferFolders reads it to decide
        /// whether each folder gets a burst dictionary.
        /// </summary>
        protected bool DoTransfer()
        {
            if (destDevice != null)
            {
                // Compares the manufacturer ordinally and ignores case, so "Huawei" and "HUAWEI"
                // both match.
                isTransferToHuawei = string.Equals(destDevice.DeviceInfo.Manufacturer,
                    "HUAWEI", StringComparison.OrdinalIgnoreCase);
            }

            // Enter is called before the try block and Exit is in finally, so the lock on the
            // destination folders is released even if TransferFolders throws.
            object syncRoot = destDevice.PhotoManager.Folders.SyncRoot;
            Monitor.Enter(syncRoot);

            try
            {
                return TransferFolders();
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Id of the destination folder with the Library category, found or created in
        /// TransferFolders. Favorite folders and their items are added under it only when it is
        /// non-null.
        /// </summary>
        object libraryFolderId;
        bool isTransferToHuawei;

        /// <summary>
        /// Maps a source photo Id to the destination photo that was copied from it. TransferFolders
        /// sets it to null when the destination lacks the Favorite capability, and TransferPhoto
        /// then stops recording into it.
        /// </summary>
        Dictionary<object, IPhoto> photoDict = new Dictionary<object, IPhoto>();

        /// <summary>
        /// The whole pass runs inside one transaction that is committed or rolled back in finally.
        /// Cancellation returns false early at folder, task and photo boundaries, and result
        /// collects the outcome of each save and photo copy with &amp;=.
        /// </summary>
        private bool TransferFolders()
        {
            bool result = true;

            // A local Android connection skips the immediate folder save, the manager save and the
            // commit or reject in finally.
            bool isFromComputer = false;
            if (destDevice.Connection is IAndroidDeviceConnection)
            {
                isFromComputer = ((IAndroidDeviceConnection)destDevice.Connection).IsLocalConnection;
            }

            Step = ContentTransferStep.Start;

            IPhotoManager sourceMgr = sourceDevice.PhotoManager;
            IPhotoManager destMgr = destDevice.PhotoManager;

            // Android destination folders are placed under the storage root with the most free
            // space. iosPhotoRootPath is the source card root and is used only to make file-system
            // source paths relative.
            string androidPhotoRootPath = IStorageSpaceInfosHelper.GetMaxAvailableStorageRootPath(destDevice.StorageInfos);
            string iosPhotoRootPath = sourceDevice.StorageInfos.Card.RootPath;

            // Each flag tests one capability bit: masking it out and comparing with the flag is
            // true only when that bit is set.
            bool fromAndroid = (((IMediaCapacitability)sourceMgr).Capacitabilities & MediaCapacitability.FileSystem)
                == MediaCapacitability.FileSystem;
            bool toAndroid = (((IMediaCapacitability)destMgr).Capacitabilities & MediaCapacitability.FileSystem)
                == MediaCapacitability.FileSystem;
            bool cameraFolderSupport = (((IMediaCapacitability)destMgr).Capacitabilities & MediaCapacitability.CameraFolder)
                == MediaCapacitability.CameraFolder;
            bool hasFavorite = (((IMediaCapacitability)destDevice.PhotoManager).Capacitabilities & MediaCapacitability.Favorite)
                == MediaCapacitability.Favorite;

            if (!hasFavorite)
            {
                photoDict = null;
            }

            // Takes the first Library-category folder on the destination. If there is none, the
            // first Library folder created below takes its place.
            IPhotoFolder libraryFolder = null;
            foreach (IPhotoFolder destFolder in destMgr.Folders)
            {
                if (destFolder.Category == MediaFolderCategory.Library)
                {
                    libraryFolder = destFolder;
                    libraryFolderId = destFolder.Id;
                    break;
                }
            }

            Stopwatch timer = new Stopwatch();

            ContentTransferTask.Transaction transaction = this.BeginTransaction(destMgr);
            try
            {
                // Indexes the child tasks by their source media so TransferPhoto can find the task
                // for each photo. A later task with the same SourceMedia replaces an earlier one.
                Dictionary<IPhoto, PhotoItemTransferTask> photoTaskDict = new Dictionary<IPhoto, PhotoItemTransferTask>();
                foreach (PhotoItemTransferTask task in this.Tasks)//need detect child task cancel state
                {
                    if (IsCancelled)
                    {
                        return false;
                    }
                    photoTaskDict[task.SourceMedia] = task;
                }

                foreach (IPhotoFolder sourceFolder in sourceMgr.Folders)
                {
                    if (IsCancelled)
                    {
                        return false;
                    }

                    if (!OnFolderFilter(sourceFolder))
                    {
                        continue;
                    }

                    // Folders in the Deleted category are copied only when TransferDeleted is set.
                    if (!TransferDeleted && sourceFolder.Category == MediaFolderCategory.Deleted)
                    {
                        continue;
                    }

                    string folderName = sourceFolder.Title;

                    // The default path is the folder title. A file-system source uses its path
                    // with the root removed: with root "/sdcard", "/sdcard/DCIM/Camera" becomes
                    // "/DCIM/Camera". A path outside that root falls back to the title.
                    string folderPath = folderName;
                    if (fromAndroid)
                    {
                        folderPath = sourceFolder.Path;
                        if (folderPath != null && !string.IsNullOrEmpty(iosPhotoRootPath)
                            && folderPath.StartsWith(iosPhotoRootPath))
                        {
                            folderPath = folderPath.Remove(0, iosPhotoRootPath.Length);
                        }
                        else
                        {
                            folderPath = folderName;
                        }
                    }

                    if (toAndroid)
                    {
                        // Custom folder path of Android
                        folderPath = destDevice.FileManager.Path.Combine(androidPhotoRootPath, folderPath);
                        // If the combined path starts with "/storage/emulated" (ignoring case),
                        // the bare source title is used as the folder path instead.
                        if (folderPath.StartsWith("/storage/emulated", StringComparison.OrdinalIgnoreCase))
                        {
                            folderPath = sourceFolder.Title;
                        }
                    }

                    // A Camera source folder goes to the manager's CameraFolder when the
                    // destination lacks the CameraFolder capability. File-system destinations
                    // match an existing folder by title or path. All other destinations put
                    // everything into the library folder.
                    IPhotoFolder destFolder = null;
                    if (sourceFolder.Category == MediaFolderCategory.Camera && !cameraFolderSupport)
                    {
                        destFolder = destMgr.Folders.CameraFolder;
                    }
                    else if (toAndroid)
                    {
                        destFolder = FindFolder(destMgr, folderName, folderPath);
                    }
                    else
                    {
                        destFolder = libraryFolder;
                    }

                    // When no folder was found, one is added with the source folder's category,
                    // and a new Library folder becomes the library for later folders and for
                    // favorites.
                    if (destFolder == null)
                    {
                        MediaFolderCategory folderCategory = sourceFolder.Category;
                        string path = folderPath;
                        destFolder = destMgr.Folders.Add(path, folderCategory);
                        if (libraryFolder == null && folderCategory == MediaFolderCategory.Library)
                        {
                            libraryFolder = destFolder;
                            libraryFolderId = destFolder.Id;
                        }
                    }

                    if (!IsCancelled && destFolder != null)
                    {
                        // A newly added folder is saved right away only outside a transaction and
                        // when the connection is not local. Otherwise it is written with the later
                        // commit.
                        if (!isFromComputer && destFolder.ItemState == DataItemState.New && !inTransaction)
                        {
                            this.curTask = IMobleItemSyncHelper.Save((IMobileItemSync)destFolder);
                            if (curTask != null)
                            {
                                result &= ExecuteTask(curTask, 0);
                                this.curTask = null;
                            }
                        }

                        Dictionary<string, BurstPhotoInfo> burstDict = null;
                        // Only Huawei destinations get a burst dictionary. Child tasks receive
                        // null otherwise.
                        if (isTransferToHuawei)
                        {
                            burstDict = new Dictionary<string, BurstPhotoInfo>();
                        }

                        timer.Reset();
                        timer.Start();
                        Dictionary<string, IPhoto> skipDuplicateDict = new Dictionary<string, IPhoto>();
                        Dictionary<string, IPhoto> fileNameDict = new Dictionary<string, IPhoto>();

                        // Each existing destination photo is registered under two keys, with and
                        // without size, and under its file name. These tables are rebuilt for
                        // every folder, so duplicates are checked only against the target folder,
                        // and a later photo with the same key replaces an earlier one.
                        if (SkipDuplicate)
                        {
                            foreach (IPhoto p in destFolder.Items)
                            {
                                if (p.ItemExists())
                                {
                                    skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKey(p)] = p;
                                    skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoSize(p)] = p;
                                    fileNameDict[p.FileName] = p;
                                }
                            }
                        }
                        timer.Stop();

                        double ms = timer.Elapsed.TotalMilliseconds;
                        // The task index is shared across all folders, while the duplicate tables
                        // and burst dictionary belong to this folder only.
                        TransferPhotoArgs transferArgs = new TransferPhotoArgs();
                        transferArgs.skipDuplicateDict = skipDuplicateDict;
                        transferArgs.fileNameDict = fileNameDict;
                        transferArgs.photoTaskDict = photoTaskDict;
                        transferArgs.burstDict = burstDict;
                        transferArgs.isTransferToHuawei = isTransferToHuawei;

                        // Parallel copying needs all four conditions: no transaction, the
                        // ParallelTransfer option, ParallelRead on the source and ParallelWrite on
                        // the destination.
                        bool isParallelTransfer = !inTransaction && ParallelTransfer
                            && ((((IMobileSync)sourceMgr).SupportSyncMethods & MobileSyncMethods.ParallelRead) == MobileSyncMethods.ParallelRead)
                            && ((((IMobileSync)destMgr).SupportSyncMethods & MobileSyncMethods.ParallelWrite) == MobileSyncMethods.ParallelWrite);
                        if (isParallelTransfer)
                        {
                            // Photos are filtered into a list first, so the parallel loop only
                            // sees items that pass OnItemFilter with the Transfer kind.
                            List<IPhoto> photoList = new List<IPhoto>();
                            foreach (IPhoto sourcePhoto in sourceFolder.Items)
                            {
                                if (OnItemFilter(sourcePhoto, ContentFilterKind.Transfer))
                                {
                                    photoList.Add(sourcePhoto);
                                }
                            }

                            // Every photo's outcome and duplicatedCount are updated from inside
                            // the lambda, because the return value of base.ExecuteTask is not
                            // combined into result.
                            AsyncTask task = ParallelTask.ForEach<IPhoto>(photoList, sourcePhoto =>
                            {
                                timer.Reset();
                                timer.Start();
                                result &= TransferPhoto(sourcePhoto, destFolder, transferArgs, ref duplicatedCount);
                                timer.Stop();
                                ms = timer.Elapsed.TotalMilliseconds;
                            });
                            base.ExecuteTask(task, 0);
                        }
                        else
                        {
                            foreach (IPhoto sourcePhoto in sourceFolder.Items)
                            {
                                if (OnItemFilter(sourcePhoto,ContentFilterKind.Transfer))
                                {
                                    timer.Reset();
                                    timer.Start();
                                    result &= TransferPhoto(sourcePhoto, destFolder, transferArgs, ref duplicatedCount);
                                    timer.Stop();
                                    ms = timer.Elapsed.TotalMilliseconds;
                                }
                            }
                        }
                    }
                }

                // Favorites are built after every folder has been copied, so photoDict already
                // maps all transferred photos.
                if (hasFavorite && !IsCancelled)
                {
                    TransferFavorites(inTransaction);
                }

                // The manager itself is saved only when, among the ReadAndWrite bits, exactly
                // Write is set. A manager that supports both read and write skips this save and
                // its FireChildTasksCompleted call.
                if (!isFromComputer && !IsCancelled && !this.inTransaction)
                {
                    if ((destMgr.SupportSyncMethods & Device.MobileSyncMethods.ReadAndWrite) == Device.MobileSyncMethods.Write)
                    {
                        this.curTask = IMobileSyncHelper.Save((IMobileWriteSync)destMgr);
                        if (curTask != null)
                        {
                            result &= ExecuteTask(curTask, 0);
                            this.curTask = null;
                        }

                        FireChildTasksCompleted(result);
                    }
                }
            }
            finally
            {
                // On a non-local connection the transaction is committed, and a failed commit or
                // any earlier failure rolls back pending folder and favorite changes. An early
                // cancel return reaches this point with result as it stood, so it commits unless a
                // step had already failed.
                if (!isFromComputer)
                {
                    result &= Commit(transaction, 0);
                    if (!result)
                    {
                        destMgr.Folders.RejectChanges();
                        IFavoriteFolders favoriteFolders = destMgr.FavoriteFolders;
                        if (favoriteFolders != null)
                        {
                            favoriteFolders.RejectChanges();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works in two passes. The first copies the source favorite folders, their cover and their
        /// items; on a destination that is not Windows, only Smart folders are copied. The second
        /// turns each source photo folder into an Album favorite holding its copied photos. The
        /// favorites save runs here only outside a transaction; otherwise curTask is left set.
        /// </summary>
        private bool TransferFavorites(bool inTransaction)
        {
            bool result = true;

            IPhotoManager sourceMngr = sourceDevice.PhotoManager;
            IPhotoManager destMngr = destDevice.PhotoManager;
            bool fromFavorite = sourceMngr.FavoriteFolders != null;
            // Despite its name, this flag is true when the source manager has the FileSystem
            // capability.
            bool toCamera = (((IMediaCapacitability)sourceMngr).Capacitabilities & MediaCapacitability.FileSystem)
                == MediaCapacitability.FileSystem;

            if (fromFavorite)
            {
                // Both favorite collections are loaded before the search, so FindFavorite compares
                // against the current contents of the destination.
                this.ExecuteTask(sourceMngr.FavoriteFolders.Load(), 0);
                this.ExecuteTask(destMngr.FavoriteFolders.Load(), 0);

                foreach (IFavoriteFolder favoriteFolder in sourceMngr.FavoriteFolders)
                {
                    if (IsCancelled)
                    {
                        return false;
                    }

                    if (destDevice.DeviceInfo.OSPlatform != MobilePlatformID.Windows && favoriteFolder.Kind != MediaFolderKind.Smart)
                    {
                        continue;
                    }

                    // Matches by subclass and title. A missing favorite is created under the
                    // library and then given the source folder's settings through Assign.
                    IFavoriteFolder destFavrFodler = FindFavorite(destMngr.FavoriteFolders, favoriteFolder);
                    if (destFavrFodler == null)
                    {
                        if (libraryFolderId != null)
                        {
                            destFavrFodler = destMngr.FavoriteFolders.Add(libraryFolderId, favoriteFolder.SubClass, favoriteFolder.Title);
                        }

                        IMobileAssignable assignable = destFavrFodler as IMobileAssignable;
                        if (assignable != null)
                        {
                            assignable.Assign(favoriteFolder);
                        }

                        // if have more than one items at least, Set CoverMedia
                        IPhoto coverMedia;
                        // The cover is set only when the source cover id maps through photoDict to
                        // a destination photo that is not deleted.
                        if (favoriteFolder.CoverMediaId != null
                            && photoDict.TryGetValue(favoriteFolder.CoverMediaId, out coverMedia) && coverMedia != null
                            && coverMedia.ItemState != DataItemState.Deleted)
                        {
                            destFavrFodler.CoverMediaId = coverMedia.Id;
                        }
                    }

                    foreach (IFavoriteItem favoriteItem in favoriteFolder.Items)
                    {
                        if (IsCancelled)
                        {
                            return false;
                        }

                        IPhoto photo;
                        // Each favorite item is added only when its media id maps to a copied
                        // destination photo that is not deleted, and a library id exists.
                        if (favoriteItem.MediaId != null
                            && photoDict.TryGetValue(favoriteItem.MediaId, out photo) && photo != null
                            && photo.ItemState != DataItemState.Deleted && libraryFolderId != null)
                        {
                            destFavrFodler.Items.Add(libraryFolderId, photo.Id);
                        }
                    }
                }
            }

            foreach (IPhotoFolder sourceFolder in sourceMngr.Folders)
            {
                if (IsCancelled)
                {
                    return false;
                }
                // A source that has favorite folders and is not file-system based skips its
                // Library folder here. That library was already covered by the favorite folders
                // above.
                if (fromFavorite && !toCamera && sourceFolder.Category == MediaFolderCategory.Library)
                {
                    continue;
                }

                IFavoriteFolder destFavrFodler = FindFavorite(destMngr.FavoriteFolders, sourceFolder);
                if (destFavrFodler == null && libraryFolderId != null)
                {
                    destFavrFodler = destMngr.FavoriteFolders.Add(libraryFolderId, FavoriteSubClass.Album, sourceFolder.Title);
                }

                foreach (IPhoto photo in sourceFolder.Items)
                {
                    if (IsCancelled)
                    {
                        return false;
                    }

                    IPhoto sourcePhoto;
                    // The value found is the destination photo, so its Id is what gets added to
                    // the album.
                    if (photo.Id != null && photoDict.TryGetValue(photo.Id, out sourcePhoto) && sourcePhoto != null
                        && sourcePhoto.ItemState != DataItemState.Deleted && libraryFolderId != null)
                    {
                        destFavrFodler.Items.Add(libraryFolderId, sourcePhoto.Id);
                    }
                }
            }

            if (!IsCancelled)
            {
                curTask = IMobileSyncHelper.Save((IMobileWriteSync)destMngr.FavoriteFolders);
                if (!inTransaction)
                {
                    result &= ExecuteTask(curTask, 0);
                    curTask = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the child task for this photo and records its destination photo in photoDict under
        /// the source Id. Any exception while recording is swallowed. A photo with no task is
        /// logged and still counts as success.
        /// </summary>
        private bool TransferPhoto(IPhoto sourcePhoto, IPhotoFolder destFolder,
            TransferPhotoArgs transferArgs, ref int duplicatedCount)
        {
            bool result = true;

            PhotoItemTransferTask photoTask;
            if (transferArgs.photoTaskDict.TryGetValue(sourcePhoto, out photoTask))
            {
                result = photoTask.Transfer(inTransaction, destFolder, transferArgs, ref duplicatedCount);

                IPhoto destPhoto = photoTask.DestMedia;
                if (destPhoto != null && photoDict != null)
                {
                    try
                    {
                        if (sourcePhoto.Id != null)
                        {
                            photoDict[sourcePhoto.Id] = destPhoto;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                Loger.Error(string.Format("{0} not found in task", sourcePhoto.FileName));
            }

            return result;
        }

        /// <summary>
        /// Returns the first folder whose title equals folderName or whose path equals path. The
        /// comparison is ordinal and case-sensitive, and null is returned when nothing matches.
        /// </summary>
        public IPhotoFolder FindFolder(IPhotoManager photoManager, string folderName, string path)
        {
            foreach (IPhotoFolder folder in photoManager.Folders)
            {
                if (string.Equals(folder.Title, folderName)
                    || string.Equals(folder.Path, path))
                {
                    return folder;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on subclass and exact title. A null collection yields null.
        /// </summary>
        private static IFavoriteFolder FindFavorite(IFavoriteFolders folders, IFavoriteFolder folder)
        {
            if (folders != null)
            {
                foreach (IFavoriteFolder favFolder in folders)
                {
                    if (favFolder.SubClass == folder.SubClass
                        && string.Equals(favFolder.Title, folder.Title))
                    {
                        return favFolder;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on title only, since a photo folder has no favorite subclass.
        /// </summary>
        private static IFavoriteFolder FindFavorite(IFavoriteFolders folders, IPhotoFolder folder)
        {
            if (folders != null)
            {
                foreach (IFavoriteFolder favFolder in folders)
                {
                    if (string.Equals(favFolder.Title, folder.Title))
                    {
                        return favFolder;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Both content managers are the devices' photo managers, the same ones used throughout the
        /// transfer.
        /// </summary>
        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.PhotoManager;
            }
        }

        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.PhotoManager;
            }
        }
    }
}
