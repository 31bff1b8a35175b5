namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The wallpapers of the home and lock screens, as paths on the phone; a wallpaper left null
    /// is not changed.
    /// </summary>
    public class WallpaperSettingNode
    {
        public string homescreenwallpaper;
        public string lockscreenwallpaper;
    }
}
