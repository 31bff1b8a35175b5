namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// Wallpapers.list on the phone's transfer folder.
    /// </summary>
    public class WallpaperContent
    {
        public WallpaperRecord[] Wallpapers;
    }
}
