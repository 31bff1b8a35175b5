using System;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's music: the song files under Music of its card, read and written through the
    /// device's file manager; a song put on the phone is scanned into its media store. The
    /// playlists of its media store the app serves (the voicemails keep one); it serves no
    /// categories: those throw NotSupportedException. Before a transfer's save
    /// (IMobilePrepareSaveSync) it loads the songs to compare with.
    /// </summary>
    class MusicManager : IMusicManager, IMobilePrepareSaveSync
    {
        private static readonly string[] supportFileExtensions = { "mp3", "aac", "ogg", "m4a", "flac", "wav" };

        private readonly AndroidDevice device;
        private readonly AudioList musics;
        private readonly PlaylistList playlists;

        public MusicManager(AndroidDevice device)
        {
            this.device = device;
            this.musics = new AudioList(device);
            this.playlists = new PlaylistList(this);
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public IAudioList Musics
        {
            get { return musics; }
        }

        public IPlaylists Playlists
        {
            get { return playlists; }
        }

        public IAudioCategoryList Artists
        {
            get { throw new NotSupportedException(); }
        }

        public IAudioCategoryList Albums
        {
            get { throw new NotSupportedException(); }
        }

        public IAudioCategoryList Genres
        {
            get { throw new NotSupportedException(); }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.Android); }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Insert | MediaCapacitability.Select | MediaCapacitability.Export | MediaCapacitability.Delete; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get { return musics.SyncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            musics.SyncState = SyncState.Loading;
            return AsyncTask.NewTask("Load", delegate(AsyncTask task)
            {
                lock (musics.SyncRoot)
                {
                    musics.ListClear();
                    MediaFolder.Walk(device, musics.Folder, supportFileExtensions, delegate(IDeviceFileInfo file)
                    {
                        Audio music = new Audio(device, file.Path, MediaCategoryType.Music) { Size = file.Length, AddedTime = file.CreationTime, ModifiedTime = file.LastWriteTime };
                        musics.ListAdd(music);
                        music.AcceptChanges();
                    });
                    musics.IncVersion();
                }
                musics.SyncState = SyncState.Loaded;
                return true;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        /// <summary>
        /// A song is put on the phone by itself: nothing is left to save.
        /// </summary>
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
            lock (musics.SyncRoot)
            {
                musics.ListClear();
                musics.IncVersion();
            }
            musics.SyncState = SyncState.Loaded;
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return IMobilePrepareSaveSyncHelper.PrepareSave(purpose, musics.SyncState == SyncState.Loaded, Load, ClearAll, completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        internal void Reset()
        {
            musics.ListClear();
            musics.SyncState = SyncState.Initial;
        }

        internal void MarkDirty()
        {
            musics.SyncState = SyncState.Dirty;
        }

        internal class AudioList : ObjectKeyMediaList<Audio, IAudio>, IAudioList
        {
            private readonly AndroidDevice device;

            public AudioList(AndroidDevice device)
            {
                this.device = device;
            }

            public SyncState SyncState { get; set; }

            /// <summary>
            /// Music of the card, where new songs go.
            /// </summary>
            public string Folder
            {
                get { return UnixPath.Combine(device.StorageInfos.Card.RootPath, "Music"); }
            }

            public IAudio Add(string destFileName)
            {
                return Add(destFileName, MediaCategoryType.Music);
            }

            public IAudio Add(string destFileName, MediaCategoryType category)
            {
                Audio music = new Audio(device, UnixPath.Combine(Folder, destFileName), category);
                Add(music);
                return music;
            }

            public IAudio Find(string path)
            {
                lock (SyncRoot)
                {
                    foreach (Audio music in this)
                    {
                        if (music.Path == path)
                            return music;
                    }
                }
                return null;
            }
        }
    }
}
