using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A photo or video of the iCloud photo library. While IsSyncData it is only on the service
    /// (DownloadURL gives its original); once downloaded Path names the local file.
    /// </summary>
    class Photo : DataItem<IOSPhotoRecord>, IPhoto
    {
        public Photo(IOSPhotoRecord record)
            : base(record)
        {
        }

        public string UID
        {
            get { return Record.uid; }
            set { Record.uid = value; }
        }

        public string FingerPrint
        {
            get { return Record.master_fingerprint; }
        }

        public bool IsSyncData { get; set; }

        public string DownloadURL { get; set; }

        public string FileName
        {
            get { return Record.filename; }
        }

        public string Path
        {
            get { return Record.path; }
            set { Record.path = value; }
        }

        public long Size
        {
            get { return Record.filesize; }
            set { Record.filesize = value; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        public string MimeType
        {
            get { return Record.mimetype; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaAttributes Attributes
        {
            get { return Record.attrs; }
        }

        public MediaType MediaType
        {
            get { return Record.mediaType; }
        }

        public MediaCategoryType Category
        {
            get { return Record.mediaType == MediaType.Video ? MediaCategoryType.CameraVideo : MediaCategoryType.CameraPhoto; }
        }

        public DateTime AddedTime
        {
            get { return DateTimeUtils.DateTimeFrom2001(Record.datecreated); }
        }

        public DateTime ModifiedTime
        {
            get { return DateTimeUtils.DateTimeFrom2001(Record.datemodified); }
        }

        public Size Resolution
        {
            get { return Record.resolution; }
        }

        public PhotoOrientation Orientation
        {
            get { return PhotoOrientation.Up; }
        }

        public double Longitude
        {
            get { return Record.longitude; }
        }

        public double Latitude
        {
            get { return Record.latitude; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.uid; }
        }

        /// <summary>
        /// Copies the downloaded file; a photo still on the service has nothing to copy.
        /// </summary>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return new FileMediaHelper(FileName, Path, MimeType).Get(storage, completed, userState);
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
