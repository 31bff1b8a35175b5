using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A photo or video of an iPhone's library. Its files (the original, and the video of a live
    /// photo) are fetched over AFC into the device's cache folder when they are read.
    /// </summary>
    internal class IOSPhoto : DataItem<IOSPhotoRecord>, IPhoto, IIOSPhoto
    {
        private readonly IOSDevice device;

        public IOSPhoto(IOSDevice device, IOSPhotoRecord record)
            : base(record)
        {
            this.device = device;
        }

        public object Id { get { return this.Record.uid; } }
        public string FileName { get { return this.Record.filename; } }
        public string Path { get { return this.Record.path; } }
        public string Extension { get { return this.Record.extension; } }
        public string MimeType { get { return this.Record.mimetype; } }
        public StoreMedium StoreMedium { get { return this.Record.storeMedium; } }
        public MediaAttributes Attributes { get { return this.Record.attrs; } }
        public MediaType MediaType { get { return this.Record.mediaType; } }
        public MediaCategoryType Category { get { return this.Record.mediaType == MediaType.Video ? MediaCategoryType.Movie : MediaCategoryType.Photo; } }
        public long Size { get { return this.Record.filesize; } }
        public Size Resolution { get { return this.Record.resolution; } }
        public PhotoOrientation Orientation { get { return PhotoOrientation.Up; } }
        public double Longitude { get { return this.Record.longitude; } }
        public double Latitude { get { return this.Record.latitude; } }
        public DateTime AddedTime { get { return DateTimeUtils.DateTimeFrom2001(this.Record.addeddbTime); } }
        public DateTime ModifiedTime { get { return DateTimeUtils.DateTimeFrom2001(this.Record.datemodified); } }
        public string LivePhotoName { get { return this.Record.LivePhotoName; } }
        public string LivePhotoPath { get { return this.Record.LivePhotoPath; } }
        public string AdjustmentPath { get { return null; } }
        public IOSPhotoStates PhotoState { get { return this.Record.state; } }
        public bool IsLivePhoto { get { return (this.Record.state & IOSPhotoStates.Live) != 0; } }
        public bool IsHeifPhoto { get { return (this.Record.state & IOSPhotoStates.HEIF) != 0; } }
        public string OriginalFileName { get { return this.Record.originalfilename; } }
        public string BurstId { get { return this.Record.burstuid; } }
        public bool IsSyncData { get { return false; } }

        public string Title
        {
            get { return this.Record.title ?? this.Record.filename; }
            set { this.Record.title = value; }
        }

        /// <summary>
        /// The local copy of the photo's file of that type; it does not exist when the phone
        /// could not give it.
        /// </summary>
        public IFileProvider GetFile(IOSPhotoFileType photoType)
        {
            string path = photoType == IOSPhotoFileType.Live ? this.Record.LivePhotoPath : this.Record.path;
            string local = System.IO.Path.Combine(BaseConfig.Instance.WorkingDirectory.iOSCachePath, this.device.BaseDevice.UDID, "Photo", path ?? string.Empty);
            if (path != null && !File.Exists(local))
            {
                this.device.BaseDevice.FileService.GetFileTask(path, local).Start(true);
            }
            return new MutableFileInfo(local);
        }

        public Stream Open(IOSPhotoFileType photoType, FileStreamAccess mode, FileOptions options)
        {
            if (mode != FileStreamAccess.Read)
            {
                throw new NotSupportedException("An iPhone's photos are only read.");
            }
            return this.GetFile(photoType).OpenRead(options);
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return this.Open(IOSPhotoFileType.Original, mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, IOSPhotoFileType photoType, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask((t, state) => Copy(this.GetFile(photoType), storage.OpenWrite()), null, completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return this.Get(storage, IOSPhotoFileType.Original, completed, userState);
        }

        /// <summary>
        /// Writes the photo's files under their own names into storage: the original, and the
        /// video of a live photo.
        /// </summary>
        public IAsyncTask Get(IMutableDirectoryInfo storage, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask((t, state) =>
            {
                bool ok = Copy(this.GetFile(IOSPhotoFileType.Original), storage.GetFile(this.Record.filename).Create());
                if (ok && this.IsLivePhoto && this.Record.LivePhotoPath != null)
                {
                    ok = Copy(this.GetFile(IOSPhotoFileType.Live), storage.GetFile(System.IO.Path.GetFileName(this.Record.LivePhotoPath)).Create());
                }
                return ok;
            }, null, completed, userState);
            task.Start();
            return task;
        }

        private static bool Copy(IFileProvider source, Stream target)
        {
            using (target)
            {
                if (!source.Exists)
                {
                    return false;
                }
                using (Stream input = source.OpenRead())
                {
                    input.CopyTo(target);
                }
                return true;
            }
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's photos are only read.");
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's photos are only read.");
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("Photo thumbnails are not read.");
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's photos are only read.");
        }
    }
}
