using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A photo file in a folder of the phone's card; its path is its id.
    /// </summary>
    class Photo : FileMedia<FileMediaRecord>, IPhoto
    {
        private readonly MediaFolder folder;

        public Photo(MediaFolder folder, string path)
            : base(path)
        {
            this.folder = folder;
            MediaType = MediaType.Image;
            StoreMedium = AndroidUtils.GetStoreMedium(folder.Device.StorageInfos, path);
        }

        public override FileManager FileManager
        {
            get { return folder.Device.FileManager; }
        }

        protected override bool SavedByPut
        {
            get { return true; }
        }

        public object Id
        {
            get { return Path; }
        }

        public MediaCategoryType Category
        {
            get { return MediaCategoryType.Photo; }
        }

        public System.Drawing.Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        public PhotoOrientation Orientation
        {
            get { return PhotoOrientation.Up; }
        }

        public double Longitude
        {
            get { return 0; }
        }

        public double Latitude
        {
            get { return 0; }
        }
    }
}
