/*
 * Which screen a wallpaper is for: HomeScreen 0 or LockScreen 1.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    public enum WallpaperType
    {
        [Obfuscation]
        HomeScreen = 0,
        [Obfuscation]
        LockScreen = 1,
    }
}
