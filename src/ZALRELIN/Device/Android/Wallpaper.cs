/*
 * Represents one wallpaper file as a media item. Its type and kind are kept in a WallpaperRecord,
 * and it uses the file manager of the owning WallpaperSettingManager's device.
 */
using System;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Android
{
    class Wallpaper : FileMedia<WallpaperRecord>, IWallpaper
    {
        private WallpaperSettingManager owner;

        public Wallpaper(WallpaperSettingManager owner, WallpaperRecord wallpaper)
            : base(wallpaper)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Used for a new wallpaper. The type is stored in the record, which WallpaperList.OnSave
        /// reads to choose the home screen or lock screen slot.
        /// </summary>
        public Wallpaper(WallpaperSettingManager owner, string fileName, WallpaperType wallpaperType)
            : base(fileName)
        {
            this.owner = owner;
            Record.Type = wallpaperType;
        }

        #region IWallpaper Members

        public WallpaperType Type
        {
            get
            {
                return Record.Type;
            }
            set
            {
                Record.Type = value;
            }
        }
        public WallpaperKind Kind
        {
            get
            {
                return Record.Kind;
            }
            set
            {
                Record.Kind = value;
            }
        }

        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }
        #endregion
    }
}
