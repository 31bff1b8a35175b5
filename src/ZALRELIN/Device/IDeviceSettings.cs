/*
 * Holder for device settings. DeviceSettings keeps one object per setting area in a private field,
 * and each field stays null until assigned. Its public setters let the creator fill it in, while
 * code that holds only IDeviceSettings sees get-only properties.
 */
namespace ZALRELIN.Device
{
    public class DeviceSettings : IDeviceSettings
    {
        private IBrightnessSetting _brightnessSetting;
        private IWallpaperSetting _wallpaperSetting;
        private ISoundSetting _soundSetting;
        private IDatetimeSetting _datetimeSetting;

        public IBrightnessSetting BrightnessSetting
        {
            get { return _brightnessSetting;}
            set { _brightnessSetting = value; }
        }

        public IWallpaperSetting WallpapaperSetting
        {
            get { return _wallpaperSetting; }
            set { _wallpaperSetting = value; }
        }

        public ISoundSetting SoundSetting
        {
            get { return _soundSetting; }
            set { _soundSetting = value; }
        }

        public IDatetimeSetting DatetimeSetting
        {
            get { return _datetimeSetting; }
            set { _datetimeSetting = value; }
        }
    }

    /// <summary>
    /// Read-only view of the four setting areas. DeviceSettings implements it and adds setters.
    /// </summary>
    public interface IDeviceSettings
    {
        IBrightnessSetting BrightnessSetting { get; }

        IWallpaperSetting WallpapaperSetting { get; }

        ISoundSetting SoundSetting { get; }

        IDatetimeSetting DatetimeSetting { get; }

    }
}
