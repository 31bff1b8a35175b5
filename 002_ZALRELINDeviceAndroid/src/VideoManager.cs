using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's videos. The app on the phone serves no video library, so they cannot be read or
    /// written here: what needs them throws NotSupportedException.
    /// </summary>
    class VideoManager : IVideoManager
    {
        private static readonly string[] supportFileExtensions = { "mp4", "3gp", "mkv", "webm" };

        private readonly AndroidDevice device;

        public VideoManager(AndroidDevice device)
        {
            this.device = device;
        }

        public IVideoFolderList Folders
        {
            get { throw new NotSupportedException(); }
        }

        public int VideoCount
        {
            get { throw new NotSupportedException(); }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.Android); }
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
