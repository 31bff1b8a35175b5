/*
 * Exposes the phone's wallpapers as a sync item. Its Load and Save are carried out by its
 * WallpaperList, which also sets this manager's SyncState.
 */
using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    class WallpaperSettingManager : IWallpaperSetting
    {
        private AndroidDevice device;
        /// <summary>
        /// Settable from outside because WallpaperList reports its results through it.
        /// </summary>
        private SyncState syncState;
        private int syncVersion;

        private WallpaperList wallpapers;

        internal WallpaperSettingManager(AndroidDevice device)
        {
            this.device = device;
            wallpapers = new WallpaperList(this);
        }

        /// <summary>
        /// Only flags the state; nothing is sent until Save is called.
        /// </summary>
        public void MarkDirty()
        {
            syncState = SyncState.Dirtied;
        }

        #region IWallpaperSetting Members

        public AndroidDevice Device
        {
            get
            {
                return device;
            }
        }

        public Device.MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
            set
            {
                syncState = value;
            }
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        public Device.MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Folder | MobileSyncSupports.DataItem; }
        }

        /// <summary>
        /// Both methods return the list's own task, so callback and userState are passed straight
        /// to the list's load and save.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return wallpapers.Load(callback, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return wallpapers.Save(callback, userState);
        }
        #endregion

        #region IWallpaperSetting Members

        public IWallpaperList Items
        {
            get { return wallpapers; }
        }

        #endregion
    }
}
