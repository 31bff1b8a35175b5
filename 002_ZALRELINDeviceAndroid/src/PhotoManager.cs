using System;
using System.Linq;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's photos: the files under DCIM and Pictures of its card, folder by folder, read
    /// and written through the device's file manager. A photo is put on the phone by itself; there
    /// is nothing left to save at the end, and no favourites.
    /// </summary>
    class PhotoManager : IPhotoManager
    {
        private static readonly string[] supportFileExtensions = { "jpg", "jpeg", "png", "gif", "bmp", "webp" };

        private readonly AndroidDevice device;
        private readonly FolderList folders;

        public PhotoManager(AndroidDevice device)
        {
            this.device = device;
            this.folders = new FolderList(device);
        }

        public IPhotoFolderList Folders
        {
            get { return folders; }
        }

        public int PhotoCount
        {
            get { return folders.Sum(f => f.Items.Count); }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Image, MobilePlatformID.Android); }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Insert | MediaCapacitability.Select | MediaCapacitability.Export | MediaCapacitability.Delete | MediaCapacitability.FileSystem | MediaCapacitability.Path; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get { return folders.SyncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return folders.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return Save(allCompleted, userState);
        }

        internal void Reset()
        {
            folders.ListClear();
            folders.SyncState = SyncState.Initial;
        }

        internal void MarkDirty()
        {
            folders.SyncState = SyncState.Dirty;
        }

        internal class FolderList : MediaFolderList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
        {
            public FolderList(AndroidDevice device)
                : base(device, new[] { "DCIM", "Pictures" }, supportFileExtensions, (path, category) => new PhotoFolder(device, path, category))
            {
            }
        }
    }
}
