using System;
using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's albums and photos, read from its photo library database (Photos.sqlite), which
    /// is fetched over AFC: its folders, and beside them its albums (FavoriteFolders: those its user
    /// made, Favorites, Selfies...); the photos' files are fetched over AFC when asked for. The
    /// library is only read.
    /// </summary>
    internal class IOSPhotoManager : IPhotoManager
    {
        private readonly IOSDevice device;
        private readonly FolderList folders = new FolderList();
        private readonly FavoriteFolderList favorites;
        private SyncState syncState = SyncState.Initial;
        private int photoCount;

        public IOSPhotoManager(IOSDevice device)
        {
            this.device = device;
            this.favorites = new FavoriteFolderList(this);
        }

        public IPhotoFolderList Folders { get { return this.folders; } }
        public int PhotoCount { get { return this.photoCount; } }
        public IFavoriteFolders FavoriteFolders { get { return this.favorites; } }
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
        /// Fetches the library database afresh and lists each folder and album with its photos.
        /// </summary>
        private bool OnLoad(AsyncTask task, object state)
        {
            this.syncState = SyncState.Loading;
            CameraDBLoadTask load = new CameraDBLoadTask(this.device.BaseDevice, true, null, null);
            bool success = task.ExecuteTask(load, task.RemainWeight);
            lock (this.folders.SyncRoot)
            {
                this.folders.ListClear();
                this.favorites.ListClear();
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
                        foreach (IOSFavoriteFolderRecord record in db.GetFavoriteAlbums())
                        {
                            IOSFavoriteFolder album = new IOSFavoriteFolder(record);
                            foreach (IOSFavoriteItemRecord item in db.GetPhotos(album))
                            {
                                album.Photos.ListAdd(this.GetItem(item));
                            }
                            this.favorites.ListAdd(album);
                        }
                        this.photoCount = db.GetPhotoCount();
                    }
                }
            }
            this.syncState = success ? SyncState.Loaded : SyncState.Error;
            return success;
        }

        /// <summary>
        /// An album's photo, with the photo and its folder where the library's folders hold it.
        /// </summary>
        private IOSFavoriteItem GetItem(IOSFavoriteItemRecord record)
        {
            IOSFavoriteItem item = new IOSFavoriteItem(record);
            foreach (IOSPhotoFolder folder in this.folders)
            {
                if (item.Media == null && (item.Media = (IMedia)folder.Photos.Find(record.mediaId)) != null)
                {
                    item.Folder = folder;
                }
            }
            return item;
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

        /// <summary>
        /// The albums beside the folders; they load with the manager.
        /// </summary>
        internal class FavoriteFolderList : DataItemList<IOSFavoriteFolder, IFavoriteFolder>, IFavoriteFolders
        {
            private readonly IOSPhotoManager manager;

            public FavoriteFolderList(IOSPhotoManager manager)
            {
                this.manager = manager;
            }

            public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
            public SyncState SyncState { get { return this.manager.SyncState; } }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                return this.manager.Load(completed, userState);
            }

            public IAsyncTask Save(SyncCompletedHandler completed, object userState)
            {
                throw new NotSupportedException("An iPhone's albums are only read.");
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                return this.Save(allCompleted, userState);
            }

            public IFavoriteFolder Add(object defaultFolderId, string name)
            {
                throw new NotSupportedException("An iPhone's albums are only read.");
            }

            public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
            {
                return this.Add(defaultFolderId, name);
            }

            /// <summary>
            /// By the album's id.
            /// </summary>
            public IFavoriteFolder Find(object id)
            {
                foreach (IOSFavoriteFolder folder in this)
                {
                    if (Equals(folder.Id, id))
                    {
                        return folder;
                    }
                }
                return null;
            }
        }
    }
}
