using System;
using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's albums and photos, read from its photo library database (Photos.sqlite), which
    /// is fetched over AFC; the photos' files are fetched over AFC when asked for. The library is
    /// only read.
    /// </summary>
    internal class IOSPhotoManager : IPhotoManager
    {
        private readonly IOSDevice device;
        private readonly FolderList folders = new FolderList();
        private SyncState syncState = SyncState.Initial;
        private int photoCount;

        public IOSPhotoManager(IOSDevice device)
        {
            this.device = device;
        }

        public IPhotoFolderList Folders { get { return this.folders; } }
        public int PhotoCount { get { return this.photoCount; } }
        public IFavoriteFolders FavoriteFolders { get { return null; } }
        public string[] SupportFileExtensions { get { return new[] { "*.jpg", "*.jpeg", "*.png", "*.heic", "*.gif", "*.mov", "*.mp4" }; } }
        public IEncodeParams EncodeParams { get { return null; } }
        public MediaCapacitability Capacitabilities { get { return MediaCapacitability.CameraReadOnly | MediaCapacitability.Export; } }
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
        public SyncState SyncState { get { return this.syncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoad, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Fetches the library database afresh and lists each album with its photos.
        /// </summary>
        private bool OnLoad(AsyncTask task, object state)
        {
            this.syncState = SyncState.Loading;
            CameraDBLoadTask load = new CameraDBLoadTask(this.device.BaseDevice, true, null, null);
            bool success = task.ExecuteTask(load, task.RemainWeight);
            lock (this.folders.SyncRoot)
            {
                this.folders.ListClear();
                if (success)
                {
                    using (CameraDB db = load.CameraDB)
                    {
                        foreach (IOSPhotoFolderRecord record in db.GetAlbums())
                        {
                            IOSPhotoFolder folder = new IOSPhotoFolder(record);
                            foreach (IOSPhotoRecord photo in db.GetPhotos(folder))
                            {
                                folder.Photos.ListAdd(new IOSPhoto(this.device, photo));
                            }
                            this.folders.ListAdd(folder);
                        }
                        this.photoCount = db.GetPhotoCount();
                    }
                }
            }
            this.syncState = success ? SyncState.Loaded : SyncState.Error;
            return success;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's photo library is only read.");
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return this.Save(allCompleted, userState);
        }

        internal class FolderList : DataItemList<IOSPhotoFolder, IPhotoFolder>, IPhotoFolderList
        {
            public IPhotoFolder CameraFolder
            {
                get
                {
                    foreach (IOSPhotoFolder folder in this)
                    {
                        if (folder.Category == MediaFolderCategory.CameraRoll)
                        {
                            return folder;
                        }
                    }
                    return null;
                }
            }

            public IPhotoFolder Add(string path, MediaFolderCategory category)
            {
                throw new NotSupportedException("An iPhone's albums are only read.");
            }

            /// <summary>
            /// By the album's id.
            /// </summary>
            public IPhotoFolder Find(string path)
            {
                foreach (IOSPhotoFolder folder in this)
                {
                    if (Equals(folder.Id, path))
                    {
                        return folder;
                    }
                }
                return null;
            }
        }
    }
}
