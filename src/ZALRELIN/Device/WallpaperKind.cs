using System.Reflection;

namespace ZALRELIN.Device
{
    public enum WallpaperKind
    {
        /// <summary>
        /// User is zero, so an unset kind means a user wallpaper.
        /// </summary>
        [Obfuscation]
        User = 0,
        [Obfuscation]
        Preset = 1,
        /// <summary>
        /// MyDocuments is another name of User: the user's own pictures, not the presets.
        /// </summary>
        [Obfuscation]
        MyDocuments = User,
    }
}
