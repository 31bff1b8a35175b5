using System.Linq;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's photos: the files under DCIM and Pictures of its card. It keeps no favourites.
    /// </summary>
    class PhotoManager : FolderMediaManager<PhotoFolder, IPhotoFolder>, IPhotoManager
    {
        private static readonly string[] supportFileExtensions = { "jpg", "jpeg", "png", "gif", "bmp", "webp" };

        public PhotoManager(AndroidDevice device)
            : base(device, new FolderList(device), MediaType.Image, supportFileExtensions)
        {
        }

        public IPhotoFolderList Folders
        {
            get { return (FolderList)folders; }
        }

        public int PhotoCount
        {
            get { return folders.Sum(f => f.Items.Count); }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        internal class FolderList : MediaFolderList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
        {
            public FolderList(AndroidDevice device)
                : base(device, new[] { "DCIM", "Pictures" }, supportFileExtensions, (path, category) => new PhotoFolder(device, path, category))
            {
            }
        }
    }
}
