using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// 单个照片传输任务。包含照片及相关的文件、内容数据
    /// </summary>
    public class PhotoItemTransferTask : FileMediaItemTransferTask
    {
        public IPhoto SourceMedia
        {
            get
            {
                return (IPhoto)this.sourceItem;
            }
        }
        public IPhoto DestMedia
        {
            get
            {
                return (IPhoto)this.destItem;
            }
        }

        /// <summary>
        /// 判断是否需要转化数据，只有当不需要转化数据的可以跳过整个传输
        /// </summary>
        public override bool NeedConvert
        {
            get
            {
                IPhoto sourcePhoto = this.SourceMedia;
                IIOSPhoto photo = sourcePhoto as IIOSPhoto;
                string ext = sourcePhoto.Extension;
                // An edited iPhone photo is judged by the extension of its edited file, since that
                // is the file that gets copied.
                if (photo != null && (photo.PhotoState & IOSPhotoStates.GalleryAvailable) == IOSPhotoStates.GalleryAvailable)
                {
                    IFileProvider fileProvider = photo.GetFile(IOSPhotoFileType.AlterImageAndVideo);
                    if (fileProvider != null)
                    {
                        ext = fileProvider.GetFileExtension();
                    }
                }

                // With no target device this reports false, so nothing is marked for conversion.
                return this.destDevice != null && 
                    !this.destDevice.PhotoManager.IsSupportFileExtension(ext);
            }
        }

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

        /// <summary>
        /// 构造函数，构造传输任务
        /// </summary>
        /// <param name="sourceDevice">源设备</param>
        /// <param name="destDevice">目标设备</param>
        /// <param name="sourceItem">要传输的照片</param>
        /// <param name="options">传输选项</param>
        public PhotoItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IPhoto sourceItem, TransferContentType contentType, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, contentType, options)
        {

        }

        /// <summary>
        /// 构造函数，构造传输任务
        /// </summary>
        /// <param name="sourceDevice">源设备</param>
        /// <param name="destDevice">目标设备</param>
        /// <param name="sourceItem">要传输的照片</param>
        /// <param name="options">传输选项</param>
        public PhotoItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IPhoto sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Photos, options)
        {

        }

        internal bool Transfer(bool inTransaction, IPhotoFolder destFolder, TransferPhotoArgs transferArgs, ref int duplicatedCount)
        {
            this.StartWorking();
            // Returns before anything is created on the target, and reports the failure through
            // FireCompleted like any other failure.
            if(this.SourceMedia.Size == 0)
            {
                //Photo.Size == 0时,去库时会报BadImageFormatException,并且左侧的统计会异常,不进行传输文件
                this.ErrorText = ML.GetText("INF_Transfer_Error_File", "Photo.Size == 0 Error file!");
                this.Step = ContentItemTransferStep.Failure;
                this.FireCompleted(false);
                return false;
            }

            bool result;
            result = this.TransferPhoto(inTransaction, destFolder, transferArgs, ref duplicatedCount);
            return result;
        }


        /// <summary>
        /// 实际每次传输图片都是经过创建相册，真实传输图片二个步骤来完成的
        /// </summary>
        private bool TransferPhoto(bool inTransaction, IPhotoFolder destFolder, TransferPhotoArgs transferArgs, ref int duplicatedCount)
        {
            bool bTransfered                = false;
            IPhoto sourcePhoto              = this.SourceMedia;
            IIOSPhoto iosSourcePhoto        = sourcePhoto as IIOSPhoto;
            string fileName                 = sourcePhoto.FileName;
            string ext                      = sourcePhoto.Extension;
            string burstID                  = string.Empty;
            bool isCoverFile                = false;
            // Burst and gallery data exist only for iOS photos; other photos keep their own name
            // and extension and are never burst-renamed.
            if (iosSourcePhoto != null)
            {
                burstID = iosSourcePhoto.BurstId;
                isCoverFile = (iosSourcePhoto.PhotoState & IOSPhotoStates.BurstPhotoCover) == IOSPhotoStates.BurstPhotoCover;
                if ((iosSourcePhoto.PhotoState & IOSPhotoStates.GalleryAvailable) == IOSPhotoStates.GalleryAvailable)
                {
                    IFileProvider fileProvider = iosSourcePhoto.GetFile(IOSPhotoFileType.AlterImageAndVideo);
                    if (fileProvider != null)
                    {
                        fileName = fileProvider.GetFileName();
                        ext = fileProvider.GetFileExtension();
                    }
                }
            }
            // The target name starts from the edited file's name when one was chosen above, so its
            // extension matches the bytes that get copied.
            string destFileName             = fileName;

            Loger.Info(string.Format("Transfer photo id:{0}, FileName:{1}", sourcePhoto.Id, fileName));

            //用文件的ID来作为目标文件的名称的一部份，并不签入时再判断重复性
            if (this.SkipDuplicate)
            {
                object photoID = sourcePhoto.Id;
                if (photoID != null)
                {
                    // The first four bytes of the id's MD5, unsigned: the same id gives the same
                    // suffix in every run, where a string's hash code changes from run to run.
                    destFileName = UnixPath.AppendFileName(destFileName,
                        "_" + System.BitConverter.ToUInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(photoID.ToString())), 0).ToString(CultureInfo.InvariantCulture));
                }
            }

            // Uses the extension of the file actually being copied.
            bool needConvert = !this.destDevice.PhotoManager.IsSupportFileExtension(ext);
            if (needConvert)
            {
                // HEIC is the only format converted. Any other unsupported format fails if the
                // target refuses copies; otherwise it is copied unchanged with needConvert
                // cleared.
                if (this.ConvertOnDemand && HEIF.IsHEICFileExtension(ext))
                {
                    //(需要转换且需要转换)
                    IEncodeParams encodeParams = this.destDevice.PhotoManager.EncodeParams;
                    string formatExt = string.Empty;
                    if (encodeParams != null)
                    {
                        formatExt = encodeParams.FormatExt;
                    }
                    if (string.IsNullOrEmpty(formatExt))
                    {
                        // Falls back to "jpg" when the target gives no format.
                        formatExt = "jpg";
                    }
                    destFileName = UnixPath.ChangeExtension(destFileName, formatExt);
                }
                else if ((this.destDevice.PhotoManager.Capacitabilities & MediaCapacitability.NotSupportCopy) 
                    == MediaCapacitability.NotSupportCopy)
                {
                    //(目标容量不支持的文件格式，并且不要求需要转换)
                    this.ErrorText = ML.GetText("INF_PhoneTransferMain_NotSupportCopy", "data not Support");
                    this.Step = ContentItemTransferStep.Failure;
                    this.FireCompleted(false);
                    return false;
                }
                else
                {
                    //(不需要编码)
                    needConvert = false;
                }
            }
            IEncodeParams encodeParam = this.destDevice.PhotoManager.EncodeParams;

            Stopwatch sw = new Stopwatch();//cost analyze
            if (transferArgs.isTransferToHuawei && !string.IsNullOrEmpty(burstID))
            {
                sw.Reset();
                sw.Start();
                lock (transferArgs.burstDict)//对象以及操作对象的临界区块进行保护，CSDN推荐的加锁方式
                {
                    BurstPhotoInfo burstInfo = null;
                    // The first photo seen from a burst fixes the base name for every later photo
                    // of that burst, so all shots share one stem.
                    if (!transferArgs.burstDict.TryGetValue(burstID, out burstInfo))
                    {
                        burstInfo = new BurstPhotoInfo();
                        burstInfo.fileName = destFileName;
                        transferArgs.burstDict.Add(burstID, burstInfo);
                    }
                    // Index counts from 1 per burst ID: the third shot gets "_BURST003". Past 999
                    // the number simply gets wider.
                    burstInfo.index++;
                    string burstInfoMeta;
                    if (isCoverFile)
                    {
                        burstInfoMeta = string.Format("_BURST{0:d3}_COVER", burstInfo.index);
                    }
                    else
                    {
                        burstInfoMeta = string.Format("_BURST{0:d3}", burstInfo.index);
                    }
                    destFileName = UnixPath.AppendFileName(burstInfo.fileName, burstInfoMeta);
                    Loger.Trace(string.Format("Transfer photo {0} to huawei burst {1}", fileName, destFileName));
                }
                sw.Stop();
            }

            sw.Reset();
            sw.Start();
            // The key is built after burst renaming but before clash renaming, so a repeated photo
            // maps to the same key every time.
            string photoKey = MakeSkipDuplicateKey(this.destDevice, destFolder.Path, destFileName, sourcePhoto.Size, needConvert);
            IPhoto destPhoto;
            // Checking for duplicates, picking a free name, creating the item and registering it
            // all happen under one lock, so two tasks can never claim the same name.
            lock (transferArgs.fileNameDict) 
            {
                if (transferArgs.skipDuplicateDict != null)
                {
                    lock (transferArgs.fileNameDict)
                    {
                        //在同一个目录中的文件不能用同病个名称，否则会导致失败
                        if (transferArgs.skipDuplicateDict.ContainsKey(photoKey))    // 跳过已传输过的重复照片
                        {
                            duplicatedCount += 1;
                            Loger.Warn(string.Format("Transfer skip duplicate photo id:{0}, {1}", sourcePhoto.Id, fileName));
                            this.FireCompleted(true);
                            return true;
                        }
                    }
                }
                // The name is always checked against the names already registered, even when the
                // target is cleared first, since photos in this transfer may share a name.
                destFileName = this.CheckDestPhotoExistModifyFileName(destFileName, transferArgs.fileNameDict); //目标设备中已存在同名照片则更新目标文件名
                destPhoto = destFolder.Items.Add(destFileName, sourcePhoto.MediaType, sourcePhoto.AddedTime, sourcePhoto.ModifiedTime);
                if (transferArgs.skipDuplicateDict != null)
                {
                    transferArgs.skipDuplicateDict[photoKey] = destPhoto;
                }
                // Registered under the name the folder actually gave the item, which is what later
                // clash checks compare against.
                transferArgs.fileNameDict[destPhoto.FileName] = destPhoto;  // 必须在文件创建后登记文件名
            }

            sw.Stop(); 

            if (destPhoto != null)
            {
                // The original file name is passed alongside the target name because the two can
                // differ after suffixes, burst tags or a changed extension.
                bTransfered = this.TransferMedia(sourcePhoto, destPhoto, fileName, destFileName, encodeParam, needConvert, inTransaction);
            }
            return bTransfered;
        }


        /// <summary>
        /// 目标设备中已存在同名照片则更新目标文件名
        /// </summary>
        public string CheckDestPhotoExistModifyFileName(string fileName, Dictionary<string, IPhoto> fileNameDict)
        {
            //如果文件名已存在则设置文件名。升级文件名
            string destFileName = fileName;
            // The caller in this class already holds this lock, and the lock can be taken again by
            // the thread that holds it.
            lock (fileNameDict)
            {
                //存在同名文件，自动设置为很新文件名
                while (fileNameDict.ContainsKey(destFileName))
                {
                    destFileName = TransferUtils.AutoIncreaceFileName(destFileName);
                }
            }

            return destFileName;
        }
    }
}
