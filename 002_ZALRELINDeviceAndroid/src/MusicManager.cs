using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's music and its playlists. The app on the phone serves no music library, so the
    /// music cannot be read or written here: what needs it throws NotSupportedException. The
    /// playlists of its media store it serves (the voicemails keep one).
    /// </summary>
    class MusicManager : IMusicManager
    {
        private static readonly string[] supportFileExtensions = { "mp3", "aac", "ogg", "m4a", "flac", "wav" };

        private readonly AndroidDevice device;
        private readonly PlaylistList playlists;

        public MusicManager(AndroidDevice device)
        {
            this.device = device;
            playlists = new PlaylistList(this);
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public IAudioList Musics
        {
            get { throw new NotSupportedException(); }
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
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return SyncState.Initial; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.None; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Nothing is kept to reset.
        /// </summary>
        internal void Reset()
        {
        }

        internal void MarkDirty()
        {
        }
    }
}
