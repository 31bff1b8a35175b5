using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A video file on the phone's card, with the id the phone's media store gives it once put.
    /// </summary>
    class Video : PlayableMedia<PlayableMediaRecord>, IVideo
    {
        private readonly AndroidDevice device;

        public Video(AndroidDevice device, string path, MediaCategoryType category)
            : base(path, category)
        {
            this.device = device;
            MediaType = MediaType.Video;
            StoreMedium = AndroidUtils.GetStoreMedium(device.StorageInfos, path);
        }

        public override FileManager FileManager
        {
            get { return device.FileManager; }
        }

        protected override bool SavedByPut
        {
            get { return true; }
        }

        public System.Drawing.Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }
    }
}
