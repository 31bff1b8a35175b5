/*
 * Moves a single media file from one device to another, converting it to a format the destination
 * accepts when needed, and estimates conversion time for a whole batch of such moves.
 * TransferMedia is the entry point: it checks the connection, copies item data and the thumbnail,
 * then calls CheckConvertMedia to download or convert into cache files, picks an upload provider
 * and starts the upload. The cache paths, the held upload provider and the measured conversion
 * time are fields shared by TransferMedia, CheckConvertMedia, OnUploadCompleted and Cancel.
 * OnUploadCompleted must run after an upload to release the provider and delete the cache files.
 * The collection task sums the sizes of items that need conversion into a time estimate and
 * corrects it with each item's measured conversion time.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using WUL.Localization;
using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Android;
namespace ZALRELIN.Device.Transfer
{
    public abstract class FileMediaItemTransferTask : ContentItemTransferTask, IFileMediaItemTransferTask
    {
        /// <summary>
        /// Holds the upload provider only while an in-transaction upload is still running, so that
        /// CloseUploadStream can dispose it from OnUploadCompleted or Cancel.
        /// </summary>
        private IFileProvider uploadSource = null;
        private IEncodeParams encodeParams=null;
        /// <summary>
        /// Path of the downloaded or local copy of the source; string.Empty after CheckConvertMedia
        /// starts and null if conversion was never requested.
        /// </summary>
        private string cacheSourceFilePath = null;
        private string cacheConvertedFilePath = null;
        /// <summary>
        /// Wall-clock time of the last conversion, read by the collection task to refine its
        /// estimate; stays zero when nothing was converted.
        /// </summary>
        private TimeSpan convertElapsedTime = System.TimeSpan.Zero;
        public FileMediaItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IFileMedia sourceItem,
                                    TransferContentType contentType, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, contentType, options)
        {
            // The display name is the title joined with the extension, for example "IMG_1" and
            // "HEIC" give the file name shown during the transfer.
            Name = UnixPath.CombineExtension(sourceItem.Title, sourceItem.Extension);
        }

        /// <summary>
        /// Prepares a converted cache file and returns it through convertedFileName. It returns
        /// false only when downloading the source fails, after marking the task failed and firing
        /// completion; a failed or skipped conversion still returns true, leaving convertedFileName
        /// null (image branch) or the unconverted cache copy (other media) so the caller can fall
        /// back.
        /// </summary>
        private bool CheckConvertMedia(IFileMedia sourceMedia, IFileMedia destMedia, string sourcefileName,string destFileName, IEncodeParams encodeParams,bool needConvert, out string convertedFileName)
        {
            var result = true;
            convertedFileName = null;
            if (needConvert)
            {
                bool converted = false;
                cacheSourceFilePath = string.Empty;
                cacheConvertedFilePath = string.Empty;
                // Adds one step for the conversion; the download paths below add another before
                // they run, so progress is counted against the right total.
                IncStepCount();

                if (sourceMedia.MediaType == MediaType.Image)
                {
                    Step = ContentItemTransferStep.Downloading;
                    string cachePath = BaseConfig.Instance.WorkingDirectory.TransferCachePath;
                    cacheConvertedFilePath = TransferUtils.GetCacheFile(cachePath, destFileName, true);
                    var encodeFileStream = (Stream)null;
                    var photo = sourceMedia as IIOSPhoto;
                    // For a photo whose original exists, the conversion is only needed when that
                    // original is HEIC; any other extension clears needConvert and the original is
                    // uploaded unchanged.
                    if (photo != null && photo.PhotoState.IsSet(IOSPhotoStates.ExistenceOriginal))
                    {
                        var file = photo.GetFile(IOSPhotoFileType.Original);
                        needConvert = Conversion.HEIF.IsHEICFileExtension(file.GetFileExtension());
                        if (needConvert)
                        {
                            try
                            {
                                // Random access is requested because the decoder reads the stream
                                // out of order; an open failure is only logged, and the null
                                // stream makes the code below fall back to another way of reading
                                // the source.
                                encodeFileStream = file.OpenRead(System.IO.FileOptions.RandomAccess);
                            }
                            catch (Exception ex)
                            {
                                Loger.Error(ex.Message);
                                encodeFileStream = null;
                            }
                        }
                    }

                    if (needConvert)
                    {
                        DateTime beginTime = DateTime.Now;
                        // In parallel mode with no original stream, the source is first copied to
                        // a cache file so the conversion works from a local file rather than from
                        // the device.
                        if (ParallelTransfer && (encodeFileStream == null))
                        {
                            IncStepCount();
                            bool finished = false;
                            if (sourceMedia.StoreMedium == StoreMedium.Local)
                            {
                                // A local source is converted in place from its own path, so no
                                // download step runs and OnUploadCompleted later keeps this file.
                                cacheSourceFilePath = sourceMedia.Path;
                                finished = true;
                            }
                            else
                            { 
                                cacheSourceFilePath = TransferUtils.GetCacheFile(cachePath, sourcefileName, true);
                                curTask = sourceMedia.Get(FileConsumer.FromFile(cacheSourceFilePath), null, null);

                                finished = ExecuteTask(curTask);
                            }
      
                            if (finished)
                            {
                                IncStep();

                                beginTime = DateTime.Now;
                                Step = ContentItemTransferStep.Converting;                            
                                // JPEG output has its own converter; any other target format goes
                                // through the general ConvertTo with the requested ImageFormat.
                                if (encodeParams.ImageFormat == ImageFormat.Jpeg)
                                {
                                    converted = Conversion.HEIF.ConvertToJpeg(cacheSourceFilePath, cacheConvertedFilePath, false);
                                    if (converted)
                                    {
                                        convertedFileName = cacheConvertedFilePath;
                                    }
                                }
                                else
                                {
                                    converted = Conversion.HEIF.ConvertTo(FileProvider.FromFile(cacheSourceFilePath), new FileConsumer(cacheConvertedFilePath), encodeParams.ImageFormat);
                                    if (converted)
                                    {
                                        convertedFileName = cacheConvertedFilePath;
                                    }                               
                                }
                            }
                            else
                            {
                                // A failed download ends the whole item here: completion is fired
                                // with failure and the false return makes TransferMedia stop
                                // without uploading.
                                curTask = null;
                                ErrorText = ML.GetText("INF_Transfer_Error_File", "downloadOk Error file!");
                                Step = ContentItemTransferStep.Failure;
                                FireCompleted(false);
                                return false;
                            }
                        }
                        else
                        {
                            Step = ContentItemTransferStep.Converting;
                            try
                            {
                                // Without a stream from the original photo file, the media item
                                // itself is opened; the using block disposes whichever stream was
                                // chosen once the conversion ends.
                                if (encodeFileStream == null)
                                {
                                    encodeFileStream = sourceMedia.Open(FileStreamAccess.Read, System.IO.FileOptions.RandomAccess);
                                }
                                using (encodeFileStream)
                                {
                                    converted = Conversion.HEIF.ConvertTo(new StreamProvider(encodeFileStream, false), new FileConsumer(cacheConvertedFilePath), encodeParams.ImageFormat);
                                    if (converted)
                                    {
                                        convertedFileName = cacheConvertedFilePath;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.Error(ex.Message);
                            }
                        }
                        // Measured from the download end in parallel mode, because beginTime is
                        // reset before converting, so only the conversion itself is timed.
                        convertElapsedTime = System.DateTime.Now - beginTime;
                        
                    }
                    IncStep();
                }
                else
                {
                    // Non-image media is converted from a file: a local source is used directly
                    // when its path exists, otherwise it is downloaded to a cache file first.
                    if (sourceMedia.StoreMedium == StoreMedium.Local)
                    {
                        string localPath = sourceMedia.Path;
                        if (!string.IsNullOrEmpty(localPath) && System.IO.File.Exists(localPath))
                        {
                            cacheSourceFilePath = localPath;
                        }
                    }
                    else
                    {
                        IncStepCount();
                        Step = ContentItemTransferStep.Downloading;
                        string cachePath = BaseConfig.Instance.WorkingDirectory.TransferCachePath;
                        cacheSourceFilePath = TransferUtils.GetCacheFile(cachePath, sourcefileName, true);
                        curTask = sourceMedia.Get(FileConsumer.FromFile(cacheSourceFilePath), null, null);

                        // ExecuteTask runs the download to its end and reports success; on failure
                        // the item is marked failed and completion fires before returning false.
                        if (!ExecuteTask(curTask))
                        {
                            curTask = null;
                            ErrorText = ML.GetText("INF_Transfer_Error_File", "StoreMedium.Local Error file!");
                            Step = ContentItemTransferStep.Failure;
                            FireCompleted(false);
                            return false;
                        }
                        curTask = null;
                        IncStep();
                    }
                   
                    var beginTime = DateTime.Now;
                    Step = ContentItemTransferStep.Converting;
                    // The converter decides the output name, so the converted cache path is taken
                    // from the conversion item rather than built here.
                    var conversion = StartConvertFile(sourceMedia, cacheSourceFilePath, encodeParams);
                    cacheConvertedFilePath = conversion.OutputFileName;

                    curTask = conversion;
                    converted = ExecuteTask(conversion);
                    convertElapsedTime = System.DateTime.Now - beginTime;

                    if (converted)
                    {
                        IncStep();
                        convertedFileName = cacheConvertedFilePath;
                        Step = ContentItemTransferStep.Start;                    
                    }
                    else
                    {
                        // When conversion fails the unconverted copy is returned, so TransferMedia
                        // uploads the original bytes instead of failing the item.
                        convertedFileName = cacheSourceFilePath;                    
                        curTask = null;
                    }

                    curTask = null;
                    result = true;
                }

                if (converted)
                {
                    Loger.Trace(string.Format("Convert {0} to {1} ok.", sourcefileName, Path.GetFileName(cacheConvertedFilePath)));
                }
                else
                {
                    Loger.Error(string.Format("Convert {0} to {1} failure.", sourcefileName, Path.GetFileName(cacheConvertedFilePath)));
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the thumbnail only when thumbnails are requested and the destination content
        /// manager reports the Thumbnailing capability; otherwise it returns true without doing
        /// anything.
        /// </summary>
        protected bool TransferMediaThumbnail(IThumbnailMedia sourceMedia, IThumbnailMedia destMedia, bool inTransaction)
        {
            var result = true;
            var cap = DestContentManager as IMediaCapacitability;
            if (TransferThumbnail && cap != null && cap.Capacitabilities.IsSet(MediaCapacitability.Thumbnailing))
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        var consumer = new StreamConsumer(stream, false);
                        // The thumbnail is read into memory; an empty result is skipped, so a
                        // source without a thumbnail leaves the destination unchanged and still
                        // counts as success.
                        IAsyncTask task = sourceMedia.GetThumbnail(consumer, MobileDeviceTransferTask.TransferThumbnailSize, null, null);
                        if (task != null)
                        {
                            if (ExecuteTask(task, 0d))
                            {
                                if (stream.Length > 0)
                                {
                                    // The stream is rewound after writing so the destination reads
                                    // the thumbnail from its first byte.
                                    stream.Position = 0;
                                    var provider = new StreamProvider(stream, false);
                                    task = destMedia.SetThumbnail(provider, null, null);
                                    result = ExecuteTask(task, 0d);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any error is logged and reported as false; the caller ignores this result,
                    // so a thumbnail failure never stops the file upload.
                    Loger.Write(ex);
                    result = false;
                }
            } 

            return result;
        }

        /// <summary>
        /// Uploads one file and returns whether the upload succeeded or, with inTransaction,
        /// whether it was started. In a transaction the upload runs on after this returns, and
        /// completion, provider disposal and cache cleanup all happen in OnUploadCompleted.
        /// </summary>
        protected bool TransferMedia(IFileMedia sourceMedia,IFileMedia destMedia, 
            string sourcefileName, string destFileName,IEncodeParams encodeParams,bool needConvert, bool inTransaction)
        {
            StartWorking();
            bool uploaded = false;
            bool connectLocalClient = false;
          
            var android = destDevice.Connection as IAndroidDeviceConnection;
            if (android != null)
            {
                connectLocalClient = android.IsLocalConnection;
            }
            // A local Android connection skips the connection check; otherwise a lost connection
            // rolls back pending changes on the destination item and fails the item.
            if(!connectLocalClient && !CheckDeviceConnect())     
            {
                ((IDataItem)destMedia).RejectChanges();
                FireCompleted(false);
                return false;
            }
      
            Step = ContentItemTransferStep.Start;
            IFileProvider source = null;

            try
            {
                var assignable = destMedia as IMobileAssignable;
                if (assignable != null)
                {
                    // Item data is copied onto the destination before any file content moves.
                    assignable.Assign(sourceMedia);
                }

                Stopwatch watch = new Stopwatch();
                watch.Reset();
                watch.Start();
                TransferMediaThumbnail(sourceMedia as IThumbnailMedia, destMedia as IThumbnailMedia, inTransaction);
                watch.Stop();
                this.encodeParams = encodeParams;

                DestMedia = destMedia;
                // Starts at one step for the upload; CheckConvertMedia adds steps for downloading
                // and converting.
                StepCount = 1;

                string convertedFileName;
                if (!CheckConvertMedia(sourceMedia, destMedia,sourcefileName, destFileName, encodeParams, needConvert, out convertedFileName))
                {
                    return uploaded;
                }

                // A converted file that really exists on disk is uploaded; otherwise the upload
                // reads the original, from the photo's original file when the photo is not sync
                // data, or from the device item itself.
                if (!string.IsNullOrEmpty(convertedFileName) && System.IO.File.Exists(convertedFileName))
                {
                    source = new FileProvider(convertedFileName);
                }
                else
                {
                    convertedFileName = string.Empty;
                    var photo = sourceMedia as IIOSPhoto;
                    if( photo != null && !photo.IsSyncData)
                    {
                        source = photo.GetFile(IOSPhotoFileType.Original);
                    }
                    else
                    {
                        source = new DeviceFileProvider(sourceMedia, false);
                    }
                }

                // Checked after the possibly long conversion so a cancelled item does not start
                // its upload.
                if (IsCancelled)
                    return uploaded;

                if (source != null)
                {
                    if (inTransaction)
                    { 
                        uploadSource = source;
                    }
                    else
                    {
                        Step = ContentItemTransferStep.Uploading;
                    }

                    var desContentConsumer = destMedia as IMediaFileConsumable;
                    // With no converted file, a source marked ShareContent is written by the
                    // source straight into the destination's consumer instead of the destination
                    // reading from the provider.
                    if (string.IsNullOrEmpty(convertedFileName) && SourceMedia.Attributes.IsSet(MediaAttributes.ShareContent)
                        && desContentConsumer != null)
                    {
                        curTask = sourceMedia.Get(desContentConsumer.GetFileConsumer(false), OnUploadCompleted, null);
                    }
                    else
                    {
                        curTask = destMedia.Put(source, OnUploadCompleted, null);
                    }

                    if (inTransaction)
                    {
                        // In a transaction the upload is only started; progress events move the
                        // step to Uploading and the return value means the upload was handed off.
                        curTask.ProgressChanged += OnUploadProgress;
                        uploaded = true;
                    }
                    else
                    {
                        Step = ContentItemTransferStep.Uploading;
                        if (curTask != null)
                        {

                            // Outside a transaction the upload is run to its end with weight 1 and
                            // its success becomes the result.
                            uploaded = ExecuteTask(curTask, 1d);
                        }
                        curTask = null;
                    }
                }
                else
                {
                    CloseUploadStream();
                    ErrorText = ML.GetText("INF_Transfer_Error_File", "source==null Error file!");
                    Step = ContentItemTransferStep.Failure;
                    FireCompleted(false);
                }
            }
            finally
            {
                // Outside a transaction the provider is disposed here; in a transaction it is kept
                // for the running upload and only closed here when the upload was never started.
                if (!inTransaction)
                {
                    if (source != null)
                    {
                        source.Dispose();
                    }
                }
                else if (!uploaded)
                {
                    CloseUploadStream();
                }
            }

            return uploaded;
        }

        protected void OnUploadProgress(object sender, ProgressChangedEventArgs e)
        {
            Step = ContentItemTransferStep.Uploading;
            ReportStepProgress(e);
        }

        /// <summary>
        /// Called when the upload finishes: fires completion, disposes the held provider and
        /// deletes the cache files. The downloaded copy is kept when the source is local, because
        /// then its path is the user's own file.
        /// </summary>
        internal void OnUploadCompleted(object sender, SyncCompletedEventArgs e)
        {
            FireCompleted(e);
            CloseUploadStream();
            if (!string.IsNullOrEmpty(cacheSourceFilePath) && SourceMedia.StoreMedium != StoreMedium.Local)
            {
                FileUtils.SafeDeleteFile(cacheSourceFilePath);
            }
            if (!string.IsNullOrEmpty(cacheConvertedFilePath))
            {
                FileUtils.SafeDeleteFile(cacheConvertedFilePath);
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            base.OnCompleted(e);

            if (e.IsSuccessCompleted && !string.IsNullOrEmpty(Name))
            {
                Loger.Trace(string.Format("file size:{0}", ContentSize.ToBinaryBytesString()));
            }
        }

        /// <summary>
        /// Key for skipping duplicates: size and path in lower case, for example size 2048 and
        /// "/DCIM/A.JPG" give "2048_/dcim/a.jpg". Returns an empty string for a null or
        /// non-existent item.
        /// </summary>
        internal static string MakeSkipDuplicateKey(IFileMedia item)
        {
            if (item != null && item.ItemExists())
            {
                return String.Format("{0}_{1}", item.Size, item.Path).ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same as the size-and-path key but uses only the file name, so equal-sized files with the
        /// same name in different folders match.
        /// </summary>
        internal static string MakeSkipDuplicateKeyNoPath(IFileMedia item)
        {
            if (item != null && item.ItemExists())
            {
                return String.Format("{0}_{1}", item.Size, item.FileName).ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches on the lower-cased file name alone, ignoring size and folder.
        /// </summary>
        internal static string MakeSkipDuplicateKeyNoPathSize(IFileMedia item)
        {
            if (item != null && item.ItemExists())
            {
                return item.FileName.ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches on the lower-cased full path alone, ignoring size.
        /// </summary>
        internal static string MakeSkipDuplicateKeyNoSize(IFileMedia item)
        {
            if (item != null && item.ItemExists())
            {
                return item.Path.ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the key for the destination location. With conversion the size is left out,
        /// because the converted file's size differs from the source's, so only the combined
        /// lower-cased path is compared.
        /// </summary>
        internal static string MakeSkipDuplicateKey(IMobileDevice destDevice, string destFolderPath, string destFileName, long size, bool needConvert)
        {
            if (needConvert)
            {
                return destDevice.FileManager.Path.Combine(destFolderPath, destFileName).ToLower();
            }
            else
            {
                return string.Format("{0}_{1}", size, destDevice.FileManager.Path.Combine(destFolderPath, destFileName)).ToLower();
            }
        }

        /// <summary>
        /// Besides the base cancellation, releases a provider still held by an in-transaction
        /// upload.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();     
            CloseUploadStream();
        }

        /// <summary>
        /// Copies the field to a local first so the null check and dispose act on the same
        /// provider, then clears the field so a second call does nothing.
        /// </summary>
        private void CloseUploadStream()
        {
            var source = uploadSource;
            if (source != null)
            {
                source.Dispose();
                uploadSource = null;
            }
        }

        /// <summary>
        /// Starts converting a file already on disk into the configured converter output folder and
        /// returns the running item; callers wait for it and read OutputFileName for the result.
        /// </summary>
        public static ConversionTaskItem StartConvertFile(IFileMedia sourceMedia, string cacheFileName, IEncodeParams encodeParams)
        {
            IConvertSettings convertSettings = new ConvertSettings(encodeParams);

            convertSettings.OutputLocation = BaseConfig.Instance.Converter.OutputDir;

            ConversionTaskItem item = new ConversionTaskItem(cacheFileName, convertSettings);
            item.Start();
            return item;
        }

        /// <summary>
        /// Same as the file overload but reads the source directly from the device item, using its
        /// file name for the output.
        /// </summary>
        public static ConversionTaskItem StartConvertFile(IFileMedia sourceMedia, IEncodeParams encodeParams)
        {
            IConvertSettings convertSettings = new ConvertSettings(encodeParams);

            convertSettings.OutputLocation = BaseConfig.Instance.Converter.OutputDir;

            ConversionTaskItem item = new ConversionTaskItem(new DeviceFileProvider(sourceMedia, false), sourceMedia.FileName, convertSettings);
            item.Start();
            return item;
        }

        public IFileMedia SourceMedia
        {
            get
            {
                return (IFileMedia)sourceItem;
            }
        }

        public IFileMedia DestMedia
        {
            get
            {
                return (IFileMedia)destItem;
            }
            protected set
            {
                destItem = value;
            }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                return encodeParams;
            }
        }
        public long WeightFactor
        {
            get
            {
                return ContentSize;
            }
        }
        /// <summary>
        /// Never negative: a negative reported size is clamped to zero, and a missing source gives
        /// zero, so the size sums in the collection task never shrink.
        /// </summary>
        public override long ContentSize
        {
            get
            {
                var media = SourceMedia;
                return media != null ? Math.Max(0, media.Size) : 0;
            }
        }

        public override long ProcessedSize
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// True only when the destination content manager reports capabilities and does not support
        /// the source's extension; without a destination, capabilities or source it assumes no
        /// conversion.
        /// </summary>
        public virtual bool NeedConvert
        {
            get
            {
                if (destDevice != null)
                {
                    IMediaCapacitability cap = DestContentManager as IMediaCapacitability;
                    if (cap != null)
                    {
                        IFileMedia media = SourceMedia;
                        if (media != null)
                        {
                            var ext = media.Extension;
                            return !cap.IsSupportFileExtension(ext);
                        }
                    }
                }
                return false;
            }
        }

        public TimeSpan ConvertElapsedTime
        {
            get
            {
                return convertElapsedTime;
            }
        }
    }

    /// <summary>
    /// Collection task for media files whose progress is estimated by size and, when converting on
    /// demand, also by a separate conversion-time estimate.
    /// </summary>
    public abstract class FileMediaContentTransferTask : FileContentTransferTask, IMediaContentTransferTask
    {
        /// <summary>
        /// Starting conversion speed of 0.8 × 1024 × 1024 = 838,860.8 units per time, used until
        /// measured conversions correct it.
        /// </summary>
        private const double DefaultFileConvertSampleSpeed = 0.80 * 1024 * 1024;
       
        /// <summary>
        /// Conversion-time estimate added beside the base estimate; null until some item needs
        /// conversion.
        /// </summary>
        protected IntervalTimeEstimatingItem covertTimeEstimating = null;
        /// <summary>
        /// Counters left for subclasses to fill while filtering DRM and cloud items; this class
        /// only exposes them.
        /// </summary>
        protected int drmContentCount = 0;
        protected int cloudContentCount = 0;
        private double fileConvertSampleSpeed = DefaultFileConvertSampleSpeed;
        public FileMediaContentTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {
            estimatingMode = ContentTransferTask.ContentEstimatingMode.Size;
        }

        /// <summary>
        /// Filter hooks for subclasses; by default every item is kept and none is treated as a
        /// cloud-only or DRM file.
        /// </summary>
        protected virtual bool OnItemFilter(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            return true;
        }
        #region content filter
        protected virtual bool CheckCloudFileExists(IFileMedia sourceMedia, ContentFilterKind kind)
        { 
            return false;
        }

        protected virtual bool CheckIsDrmFile(IFileMedia sourceMedia, ContentFilterKind kind)
        {
            return false;
        }
     
        #endregion

        /// <summary>
        /// Adds the bytes of every item that needs conversion, for example items of 10 MB and 5 MB
        /// give 15 MB. The estimate is rebuilt when that total changes and only its speed is
        /// updated otherwise; with a zero total an existing estimate is left as it is.
        /// </summary>
        public override void EstimatingInit()
        {
            base.EstimatingInit();
            if (ConvertOnDemand)
            {
                long sum = 0;
                if (transferCount >= 0)
                {
                    foreach (var task in Tasks)
                    {
                        IFileMediaItemTransferTask item = task as IFileMediaItemTransferTask;
                        if (item != null && item.NeedConvert)
                        {
                            sum += item.ContentSize;
                        }
                    }
                }
                if (sum > 0)
                {
                    if (covertTimeEstimating == null || covertTimeEstimating.Total != sum )
                    {
                        // The old estimate is removed before adding the new one so its time is not
                        // counted twice.
                        RemoveEstimatingItem(covertTimeEstimating);
                        covertTimeEstimating = new IntervalTimeEstimatingItem(sum, FileConvertSampleSpeed);
                        AddEstimatingItem(covertTimeEstimating);
                    }
                    else if (covertTimeEstimating != null)
                    { 
                        covertTimeEstimating.SampleSpeed = FileConvertSampleSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// After each processed item, its measured conversion time is fed to the estimate together
        /// with its size, so the expected speed follows real conversions; items that were not
        /// converted have zero time and are skipped.
        /// </summary>
        protected override void IncProcessed(IContentItemTransferTask itemTask, int count, long size)
        {
            base.IncProcessed(itemTask, count, size);
            var fileTask = itemTask as IFileMediaItemTransferTask;

            if (fileTask != null && covertTimeEstimating != null)
            {
                if (fileTask.ConvertElapsedTime > TimeSpan.Zero)
                {
                    covertTimeEstimating.UpdateAdd(size, fileTask.ConvertElapsedTime);
                }
            }

        }

        public virtual double FileConvertSampleSpeed
        {
            get
            {
                return fileConvertSampleSpeed;
            }
            // Changing the speed rebuilds or updates the estimate at once; setting the same value
            // does nothing, which avoids needless recalculation.
            set
            {
                if (value != fileConvertSampleSpeed)
                {
                    fileConvertSampleSpeed = value;
                    EstimatingInit();
                }
            }
        }

        public int DRMContentCount
        {
            get
            {
                return drmContentCount;
            }
        }
        public int CloudContentCount
        {
            get
            {
                return cloudContentCount;
            }
        }
    }
}
