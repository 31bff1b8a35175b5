/*
 * Holds the phone's wallpapers and applies them. Saving sends the changed home and lock screen
 * paths to the phone as one update. Only if that succeeds does it write the whole list to the
 * Wallpapers.list plist on the SD card transfer root. Loading rebuilds the list from that file.
 * The owning WallpaperSettingManager's sync state is set from here.
 */
using System;
using System.IO;
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
    class WallpaperList : ZALRELIN.Device.Backup.ReadWriteSyncItemList<Wallpaper, IWallpaper>, IWallpaperList
    {
        private const string WallpaperListName = "Wallpapers.list";

        private WallpaperSettingManager owner;

        public WallpaperList(WallpaperSettingManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnSave(ZALRELIN.Device.AsyncTask task, object userState)
        {
            syncState = SyncState.OnSync;
            bool result = false;

            // Only changed items fill the setting, so a path field with no changed wallpaper of
            // its type stays unset in the update. If two changed items share a type, the later one
            // in the list wins. Types other than HomeScreen and LockScreen are ignored.
            Protocols.Packets.WallpaperSettingNode setting = new Protocols.Packets.WallpaperSettingNode();
            foreach (Wallpaper wallpaper in this)
            {
                if (wallpaper.HasChange)
                {
                    switch (wallpaper.Type)
                    {
                        case WallpaperType.HomeScreen:
                            {
                                setting.homescreenwallpaper = wallpaper.Path;
                            }
                            break;
                        case WallpaperType.LockScreen:
                            {
                                setting.lockscreenwallpaper = wallpaper.Path;
                            }
                            break;
                    }
                }
            }

            ZALRELIN.Device.Android.Protocols.IIQAsyncResult changeIQ = owner.Device.Session.SendIQPacket(
                new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(
                    ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, new ZALRELIN.Device.Android.Protocols.Packets.WallpaperSettingQuery(
                        ZALRELIN.Device.Android.Protocols.Packets.MediaAction.update, setting)), 
                null, null, userState);

            // If the phone rejects the update or the request fails, nothing is written to the
            // file. The method then returns false and leaves the owner's state unchanged.
            if (task.ExecuteTask(changeIQ))
            {

                WallpaperContent wallpaperContent = new WallpaperContent();
                wallpaperContent.Wallpapers = GetRecords<Serialization.WallpaperRecord>();
                result = owner.Device.FileManager.SavePList(WallpaperListFilePath, wallpaperContent);
                if (result)
                {
                    // Changes are accepted only after both the phone and the file are updated.
                    // After a failed save, the items still count as changed and are included again
                    // next time.
                    this.AcceptChanges();
                    owner.SyncState = SyncState.Synchronized;
                }
                else
                {
                    owner.SyncState = SyncState.SyncFailed;
                }
                
            }

            return result;
        }

        /// <summary>
        /// A missing file or an empty array gives an empty list. Calling AcceptChanges marks loaded
        /// items as unchanged, so they are not resent on the next save.
        /// </summary>
        protected override bool OnLoad(ZALRELIN.Device.AsyncTask task, object userState)
        {
            ListClear();
            WallpaperContent wallpaperContent = owner.Device.FileManager.LoadPList<WallpaperContent>(WallpaperListFilePath);
            if (wallpaperContent != null)
            {
                if (wallpaperContent.Wallpapers != null)
                {
                    foreach (WallpaperRecord wallpaperRecord in wallpaperContent.Wallpapers)
                    {
                        Wallpaper wallpaper = new Wallpaper(owner, wallpaperRecord);
                        ListAdd(wallpaper);
                        wallpaper.AcceptChanges();
                    }
                }
                return true;
            }
            owner.SyncState = SyncState.Synchronized;
            return true;
        }

        /// <summary>
        /// A bare file name is placed in a Wallpapers folder: under the SD card transfer root when
        /// OSUtils.IsAndroid is true, otherwise under /sdcard/Wallpapers. A name that has a
        /// directory is used as given. For example, "sea.jpg" off Android becomes
        /// /sdcard/Wallpapers/sea.jpg.
        /// </summary>
        IWallpaper IWallpaperList.Add(string fileName, WallpaperType wallpaperType)
        {
            if (string.IsNullOrEmpty(System.IO.UnixPath.GetDirectoryName(fileName)))
            {
                if (OSUtils.IsAndroid)
                {
                    fileName = UnixPath.Combine(owner.Device.SDCardRootTransfer, "Wallpapers", fileName);
                }
                else
                {
                    fileName = UnixPath.Combine("/sdcard/Wallpapers", fileName);
                }
                
            }
            Wallpaper wallpaper = new Wallpaper(owner, fileName, wallpaperType);
            this.Add(wallpaper);
            return wallpaper;
        }

        private string WallpaperListFilePath
        {
            get
            {
                return UnixPath.Combine(owner.Device.SDCardRootTransfer, WallpaperListName);
            }
        }
    }
}
