using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Linq;
using ZALRELIN.Common;


namespace ZALRELIN.Device.Transfer
{
    public class VideosTransferTask : FileMediaContentTransferTask
    {
        public VideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, Object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Videos, options, completed, userState)
        {
            this.Name = WUL.Localization.ML.GetText("INF_BACKUP_VIDEO", "Videos");
        }

        public VideosTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, Object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        protected virtual bool OnFolderFilter(IVideoFolder sourceFolder)
        {
            return sourceFolder != null;
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                ArrayList items = new ArrayList();

                lock (this.sourceDevice.VideoManager.Folders.SyncRoot)
                {
                    foreach (var folder in this.sourceDevice.VideoManager.Folders)
                    {
                        if (OnFolderFilter(folder) && folder.Category != MediaFolderCategory.OfflineDownloads)
                        {
                            foreach (var item in folder.Items)
                            {
                                if (OnItemFilter(item, ContentFilterKind.Count))
                                    items.Add(item);
                            }
                        }
                    }
                }

                transferItems = items;

            }

            lock (transferItems.SyncRoot)
            {
                this.transferSize = 0;
                this.Tasks.Clear();
                foreach (IVideo i in transferItems)
                {
                    VideoItemTransferTask task = new VideoItemTransferTask(this.sourceDevice, this.destDevice, i, this.options);
                    this.Tasks.Add(task);
                    transferSize += i.Size;
                }
                this.transferCount = this.Tasks.Count;
            }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int nCount = 0;
            long nSize = 0;

            foreach (var folder in this.sourceDevice.VideoManager.Folders)
            {
                if (OnFolderFilter(folder))
                {
                    foreach (var item in folder.Items)
                    {
                        if (OnItemFilter(item, ContentFilterKind.Count))
                        {
                            nSize += item.Size;
                            ++nCount;
                        }
                    }
                }
            }
            this.contentCount = nCount;
            this.contentSize = nSize;

            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = this.destDevice.VideoManager.VideoCount;
            base.OnPrepareSave(sender, e);
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            Stopwatch sw = Stopwatch.StartNew();
            IVideoManager sourceVideoManager = this.sourceDevice.VideoManager;
            IVideoManager destVideoManager = this.destDevice.VideoManager;
            string destRootPath = destDevice.StorageInfos.GetMaxAvailableStorageRootPath();
            string sourceRootPath = this.sourceDevice.StorageInfos.Card.RootPath;
            bool sourceSupportsPath = ((sourceVideoManager.Capacitabilities & MediaCapacitability.Path) == MediaCapacitability.Path);
            bool destSupportsPath = ((destVideoManager.Capacitabilities & MediaCapacitability.Path) == MediaCapacitability.Path);

            IVideoFolder destDefVideoFolder = null;
            IVideoFolder destDefVideoScreenFolder = null;
            foreach (IVideoFolder folder in destVideoManager.Folders)
            {
                if (folder.Category == MediaFolderCategory.Default)
                {
                    destDefVideoFolder = folder;
                    break;
                }
                else if (folder.Category == MediaFolderCategory.Camera)
                {
                    destDefVideoScreenFolder = folder;
                }
            }
            var tx = this.BeginTransaction(destVideoManager);
            try
            {
                Dictionary<IPlayableMedia, VideoItemTransferTask> origMap = new Dictionary<IPlayableMedia, VideoItemTransferTask>();
                foreach (VideoItemTransferTask task in this.Tasks)
                {
                    origMap.Add(task.SourceMedia, task);
                }
                foreach (IVideoFolder sourceFolder in sourceVideoManager.Folders)
                {
                    IVideoFolder destFolder = null;
                    string folderTitle = sourceFolder.Title;
                    string destFolderName = folderTitle;
                    if (sourceSupportsPath)
                    {
                        destFolderName = sourceFolder.Path;
                        if (destFolderName != null && !String.IsNullOrEmpty(sourceRootPath) && destFolderName.StartsWith(sourceRootPath))
                        {
                            destFolderName = destFolderName.Remove(0, sourceRootPath.Length);
                        }
                        else
                        {
                            destFolderName = folderTitle;
                        }
                    }

                    if (destSupportsPath)
                    {
                        destFolderName = destDevice.FileManager.Path.Combine(destRootPath, destFolderName);
                        if (destFolderName.StartsWith("/storage/emulated", StringComparison.CurrentCultureIgnoreCase))
                        {
                            destFolderName = sourceFolder.Title;
                        }
                    }

                    if (sourceFolder.Category == MediaFolderCategory.Camera)
                    {
                        if (OSUtils.IsAndroid && destDefVideoScreenFolder == null)
                        {
                            destDefVideoScreenFolder = destVideoManager.Folders.CameraFolder;
                        }

                        destFolder = destDefVideoScreenFolder;
                    }
                    else
                    {
                        if (destSupportsPath)
                        {
                            destFolder = FindFolder(destVideoManager, folderTitle, destFolderName);
                        }
                        else
                        {
                            destFolder = destDefVideoFolder;
                        }
                    }

                    if (destFolder == null)
                    {
                        destFolder = destVideoManager.Folders.Add(destFolderName, sourceFolder.Category);
                        if (destFolder == null)
                        {
                            result = false;
                            continue;
                        }
                    }

                    if (destFolder != null)
                    {
                        if (destFolder.ItemState == DataItemState.Created)
                        {
                            this.curTask = destFolder.Save();
                            if (curTask != null && !inTransaction)
                                ExecuteTask((IAsyncTask)curTask, 0);
                        }
                        this.curTask = null;
                    }

                    Dictionary<String, bool> dictionary = new Dictionary<string, bool>();
                    if (this.SkipDuplicate)
                    {
                        foreach (IVideo item in destFolder.Items)
                        {
                            if (item.ItemExists())
                                dictionary[FileMediaItemTransferTask.MakeSkipDuplicateKey(item)] = false;
                        }
                    }

                    foreach (IVideo video in sourceFolder.Items)
                    {
                        if (IsCancelled)
                            break;
                        VideoItemTransferTask task;
                        if (origMap.TryGetValue(video, out task))
                        {
                            result &= task.Transfer(inTransaction, destFolder, dictionary);
                        }
                    }
                }

                if (!IsCancelled && !inTransaction && (destVideoManager.SupportSyncMethods & (MobileSyncMethods.Flush | MobileSyncMethods.Push)) == MobileSyncMethods.Flush)
                {
                    this.curTask = destVideoManager.Save();
                    if (curTask != null)
                    {
                        result &= ExecuteTask((IAsyncTask)curTask, 0);
                        this.curTask = null;
                    }
                    this.FireChildTasksCompleted(result);
                }
            }
            finally
            {
                result &= this.Commit(tx, 0);
                if (!result)
                {
                    destVideoManager.Folders.RejectChanges();
                }
            }

            sw.Stop();
            Loger.Warn("ios.VideosTransferTask transfer cost TotalSeconds:" + sw.Elapsed.TotalSeconds);
            return result;
        }


        public IVideoFolder FindFolder(IVideoManager destVideoManager, string folderName, string path)
        {
            foreach (IVideoFolder folder in destVideoManager.Folders)
            {
                if (string.Equals(folder.Title, folderName) || string.Equals(folder.Path, path))
                {
                    return folder;
                }
            }
            return null;
        }

        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.VideoManager;
            }
        }
        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.VideoManager;
            }
        }
    }
}
