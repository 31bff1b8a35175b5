using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Changes the wallpapers of the phone's home and lock screens (update).
    /// </summary>
    public class WallpaperSettingQuery : IQQuery
    {
        [XmlElement("item")]
        public WallpaperSettingNode setting;

        public WallpaperSettingQuery()
        {
        }

        public WallpaperSettingQuery(MediaAction action, WallpaperSettingNode setting)
            : base("wallpapersetting")
        {
            this.action = action;
            this.setting = setting;
        }
    }
}
