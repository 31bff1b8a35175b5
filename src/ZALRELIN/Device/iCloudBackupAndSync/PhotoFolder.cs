using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A folder of iCloud photos. A photo's finger print is the record name it has in the photo
    /// service, the same for every photo added under it.
    /// </summary>
    class PhotoFolder
    {
        private readonly PhotoManager owner;
        private readonly PhotoList items = new PhotoList();

        public PhotoFolder(PhotoManager owner, string title)
        {
            this.owner = owner;
            Title = title;
        }

        public PhotoManager Owner
        {
            get { return owner; }
        }

        public string Title { get; private set; }

        public PhotoList Items
        {
            get { return items; }
        }

        internal class PhotoList : DataItemList<Photo, IPhoto>
        {
            public void AllClear()
            {
                ListClear();
            }

            /// <summary>
            /// A repeated photo (one whose record name is already listed) is added too, but is not
            /// marked as newly added.
            /// </summary>
            public Photo Add(string fileName, MediaType type, DateTime createTime, DateTime modifyTime, string fingerPrint, bool repeated)
            {
                IOSPhotoRecord record = new IOSPhotoRecord();
                record.filename = fileName;
                record.title = System.IO.Path.GetFileNameWithoutExtension(fileName);
                record.extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
                record.mimetype = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(record.extension);
                record.mediaType = type;
                record.datecreated = ZALRELIN.Common.DateTimeUtils.ToEpoch2001(createTime);
                record.datemodified = ZALRELIN.Common.DateTimeUtils.ToEpoch2001(modifyTime);
                record.master_fingerprint = fingerPrint;
                record.attrs = repeated ? MediaAttributes.None : MediaAttributes.NewAdded;
                Photo photo = new Photo(record);
                Add(photo);
                return photo;
            }

            public Photo FindByFingerPrint(string fingerPrint)
            {
                foreach (Photo photo in this)
                {
                    if (photo.FingerPrint == fingerPrint)
                    {
                        return photo;
                    }
                }
                return null;
            }

            public List<Photo> FindAll(string fingerPrint)
            {
                List<Photo> found = new List<Photo>();
                foreach (Photo photo in this)
                {
                    if (photo.FingerPrint == fingerPrint)
                    {
                        found.Add(photo);
                    }
                }
                return found;
            }
        }
    }
}
