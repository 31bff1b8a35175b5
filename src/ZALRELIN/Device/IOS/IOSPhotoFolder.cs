using System;
using System.Drawing;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An album of an iPhone's photo library, with the photos it holds.
    /// </summary>
    internal class IOSPhotoFolder : DataItem<IOSPhotoFolderRecord>, IPhotoFolder, IBaseIOSPhotoFolder
    {
        public IOSPhotoFolder(IOSPhotoFolderRecord record)
            : base(record)
        {
            this.Photos = new PhotoList();
        }

        public PhotoList Photos { get; private set; }
        public IPhotoList Items { get { return this.Photos; } }
        public object Id { get { return this.Record.uid; } }
        public int IntId { get { return this.Record.id; } }
        public string Path { get { return null; } }
        public MediaFolderCategory Category { get { return this.Record.category; } }
        public MediaFolderKind Kind { get { return this.Record.kind; } }
        public MediaAttributes Attributes { get { return default(MediaAttributes); } }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's albums are only read.");
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("Album covers are not read.");
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's albums are only read.");
        }

        internal class PhotoList : DataItemList<IOSPhoto, IPhoto>, IPhotoList
        {
            public IPhoto Add(string destFileName)
            {
                throw new NotSupportedException("An iPhone's photos are only read.");
            }

            public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
            {
                return this.Add(destFileName);
            }

            public IPhoto Find(object id)
            {
                foreach (IOSPhoto photo in this)
                {
                    if (Equals(photo.Id, id))
                    {
                        return photo;
                    }
                }
                return null;
            }
        }
    }
}
