using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ZALRELIN.Common;
using Microsoft.Win32;

namespace ZALRELIN.Device.Transfer
{
    public class VideoItemTransferTask : PlayableMediaItemTransferTask
    {
        public VideoItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IPlayableMedia sourceItem, TransferOptions options)
            :base(sourceDevice, destDevice, sourceItem, TransferContentType.Videos, options)
        {
        }

        /// <summary>
        /// 真正转移任务
        /// </summary>
        /// <param name="inTransaction">是否事务标记（某些设备需要事务）</param>
        /// <param name="destFolder">目标文件夹</param>
        /// <param name="skipDuplicateDict">用于跳过重复项的Dictionary</param>
        /// <returns></returns>
        public bool Transfer(bool inTransaction, IVideoFolder destFolder, Dictionary<string, bool> skipDuplicateDict)
        {
            StartWorking();
            bool result = false;

            IPlayableMedia srcVideo = this.SourceMedia;

            //check videos of zero length
            if (srcVideo != null && srcVideo.Size == 0)
            {
                this.ErrorText = WUL.Localization.ML.GetText("INF_Transfer_Error_File", "Video.Size == 0 Error file!");
                this.Step = ContentItemTransferStep.Failure;
                FireCompleted(false);
                return false;
            }

            string path = srcVideo.FileName; //先用源文件名，因为WMV上是标题
            string videoExtension = this.SourceMedia.Extension;
            if (String.IsNullOrEmpty(videoExtension))
            {
                videoExtension = System.IO.UnixPath.GetExtensionWithoutDot(path);
            }

            string destFileName = System.IO.PathUtils.ReplaceFileNameInvalidChars(path, '_');

            bool destSupportPath = ((destDevice.VideoManager.Capacitabilities & MediaCapacitability.Path) == MediaCapacitability.Path);
            bool sourceSupportPath = ((sourceDevice.VideoManager.Capacitabilities & MediaCapacitability.Path) == MediaCapacitability.Path);
            if (!(sourceSupportPath && destSupportPath))
            {
                destFileName = System.IO.UnixPath.CombineExtension(System.IO.PathUtils.ReplaceFileNameInvalidChars(srcVideo.Title, '_'), videoExtension);

            }
            bool needConvert = !destDevice.VideoManager.IsSupportFileExtension(videoExtension); //目标设备不支持该扩展名
            if (needConvert)
            {
                if (this.ConvertOnDemand)
                {
                    destFileName = System.IO.UnixPath.ChangeExtension(destFileName, destDevice.VideoManager.EncodeParams.FormatExt);
                }
                else if (destDevice.VideoManager.IsDenyNotSupported())
                {
                    this.ErrorText = WUL.Localization.ML.GetText("INF_PhoneTransferMain_NotSupportCopy", "data not Support");
                    this.Step = ContentItemTransferStep.Failure;
                    FireCompleted(false);
                    return false;
                }
                else
                {
                    needConvert = false;
                }
            }
            String key = FileMediaItemTransferTask.MakeSkipDuplicateKey(destDevice, destFolder.Path, destFileName, srcVideo.Size, needConvert);
            if (skipDuplicateDict != null && skipDuplicateDict.ContainsKey(key))
            {
                FireCompleted(true);
                return true;
            }

            Stopwatch sw = Stopwatch.StartNew();
            destFileName = CheckDestVideoExistModifyFileName(destFolder, destFileName);
            IVideo newVideo = destFolder.Items.Add(destFileName, srcVideo.Category);

            if (newVideo != null)
            {

                result = this.TransferMedia(srcVideo, newVideo, path, destFileName,
                    destDevice.VideoManager.EncodeParams,
                    needConvert,
                    inTransaction);

            }

            Loger.Warn("ios.VideoItemTransferTask " + srcVideo.FileName + " cost TotalSeconds:" + sw.Elapsed.TotalSeconds);

            return result;
        }

        public string CheckDestVideoExistModifyFileName(IVideoFolder destFolder, string fileName)
        {
            string attemptFileName = fileName;
            if (destFolder != null)
            {
                bool changed = true;
                while (changed)
                {
                    changed = false;
                    foreach (IVideo video in destFolder.Items)
                    {
                        if (string.Equals(video.FileName, attemptFileName))
                        {
                            attemptFileName = TransferUtils.AutoIncreaceFileName(attemptFileName);
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return attemptFileName;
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

    /// <summary>
    /// android【ati】格式转移
    /// </summary>
    public class VideosATITransferTask : VideosTransferTask
    {
        public VideosATITransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
           ICollection transferItems, TransferOptions options,
           SyncCompletedHandler completed, Object userState)
            : base(sourceDevice, destDevice, transferItems, options, completed, userState)
        {
            
        }

        public VideosATITransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
           TransferOptions options, SyncCompletedHandler completed, Object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        protected override bool OnFolderFilter(IVideoFolder sourceFolder)
        {
            if (sourceFolder != null && sourceFolder.Category == MediaFolderCategory.Camera)
            {
                return false;
            }
            return sourceFolder != null;
        }

        protected override bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            if (isAndoridToIOS)
            {
                foreach (string item in destDevice.VideoManager.SupportFileExtensions)
                {
                    if (sourceMedia.Extension.ToLower().Contains(item))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
    }
}
