namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// One wallpaper of Wallpapers.list: the screen it is for.
    /// </summary>
    public class WallpaperRecord : FileMediaRecord
    {
        public WallpaperType Type { get; set; }

        public WallpaperKind Kind { get; set; }
    }
}
