namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's media of one kind (photos, videos), folder by folder (MediaFolderList), read and
    /// written through the device's file manager. A file is put on the phone by itself, so there
    /// is nothing left to save at the end. Its folder (IFolderAbsolutePath) is the camera's.
    /// Before a transfer's save (IMobilePrepareSaveSync) it loads the folders to compare with.
    /// </summary>
    abstract class FolderMediaManager<T, TI> : IFolderAbsolutePath, IMobilePrepareSaveSync
        where T : MediaFolder, TI
        where TI : class
    {
        protected readonly AndroidDevice device;
        protected readonly MediaFolderList<T, TI> folders;
        private readonly MediaType mediaType;
        private readonly string[] supportFileExtensions;

        protected FolderMediaManager(AndroidDevice device, MediaFolderList<T, TI> folders, MediaType mediaType, string[] supportFileExtensions)
        {
            this.device = device;
            this.folders = folders;
            this.mediaType = mediaType;
            this.supportFileExtensions = supportFileExtensions;
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public string AbsolutePath
        {
            get { return folders.CameraPath; }
        }

        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, mediaType, MobilePlatformID.Android); }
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

        /// <summary>
        /// Deletes no file on the card: only the list is emptied.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            lock (folders.SyncRoot)
            {
                folders.ListClear();
                folders.IncVersion();
            }
            folders.SyncState = SyncState.Loaded;
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return IMobilePrepareSaveSyncHelper.PrepareSave(purpose, folders.SyncState == SyncState.Loaded, Load, ClearAll, completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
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
    }
}
