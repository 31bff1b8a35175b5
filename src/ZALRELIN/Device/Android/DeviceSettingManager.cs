namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's settings that its app serves: sound and wallpapers. It has no brightness or
    /// date and time settings.
    /// </summary>
    class DeviceSettingManager : IDeviceSettings
    {
        private readonly SoundSettingManager sound;
        private readonly WallpaperSettingManager wallpaper;

        public DeviceSettingManager(AndroidDevice device)
        {
            sound = new SoundSettingManager(device);
            wallpaper = new WallpaperSettingManager(device);
        }

        public IBrightnessSetting BrightnessSetting
        {
            get { return null; }
        }

        public IWallpaperSetting WallpapaperSetting
        {
            get { return wallpaper; }
        }

        public ISoundSetting SoundSetting
        {
            get { return sound; }
        }

        public IDatetimeSetting DatetimeSetting
        {
            get { return null; }
        }

        internal void MarkDirty()
        {
            sound.MarkDirty();
            wallpaper.MarkDirty();
        }
    }
}
