using System;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A folder of the phone's card with its photos.
    /// </summary>
    class PhotoFolder : MediaFolder, IPhotoFolder
    {
        private readonly PhotoList items;

        public PhotoFolder(AndroidDevice device, string path, MediaFolderCategory category)
            : base(device, path, category)
        {
            items = new PhotoList(this);
        }

        public IPhotoList Items
        {
            get { return items; }
        }

        internal override void Load(IDeviceFileInfo file)
        {
            Photo photo = new Photo(this, file.Path) { Size = file.Length, AddedTime = file.CreationTime, ModifiedTime = file.LastWriteTime };
            items.ListAdd(photo);
            photo.AcceptChanges();
        }

        internal class PhotoList : ObjectKeyMediaList<Photo, IPhoto>, IPhotoList
        {
            private readonly PhotoFolder folder;

            public PhotoList(PhotoFolder folder)
            {
                this.folder = folder;
            }

            public IPhoto Add(string destFileName)
            {
                return Add(destFileName, MediaType.Image, DateTime.Now, DateTime.Now);
            }

            /// <summary>
            /// A new file of the folder, to be put on the phone.
            /// </summary>
            public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
            {
                Photo photo = new Photo(folder, UnixPath.Combine(folder.Path, destFileName)) { MediaType = mediaType, AddedTime = createTime, ModifiedTime = modifiedTime };
                Add(photo);
                return photo;
            }
        }
    }
}
