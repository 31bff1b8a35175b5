using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A song file on the phone's card, with the id the phone's media store gives it once put.
    /// </summary>
    class Audio : PlayableMedia<PlayableMediaRecord>, IAudio
    {
        private readonly AndroidDevice device;

        public Audio(AndroidDevice device, string path, MediaCategoryType category)
            : base(path, category)
        {
            this.device = device;
            MediaType = MediaType.Audio;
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
    }
}
