using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's media library. The app on the phone serves none, so it cannot be read or
    /// written here: what needs it throws NotSupportedException. The formats the phone plays are
    /// known.
    /// </summary>
    class MediaManager : IMediaLibManager
    {
        private static readonly string[] audio = { "mp3", "aac", "ogg", "m4a", "flac", "wav" }, video = { "mp4", "3gp", "mkv", "webm" };

        private readonly AndroidDevice device;

        public MediaManager(AndroidDevice device)
        {
            this.device = device;
        }

        public IPlayableMediaList Medias
        {
            get { throw new NotSupportedException(); }
        }

        public IMediaCategoryList Categories
        {
            get { throw new NotSupportedException(); }
        }

        public IPlaylists Playlists
        {
            get { throw new NotSupportedException(); }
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
            get { return GetSupportFileExtensions(MediaCategoryType.Music); }
        }

        public IEncodeParams EncodeParams
        {
            get { return GetEncodeParams(MediaType.Audio, MediaCategoryType.Music); }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Select; }
        }

        public string[] GetSupportFileExtensions(MediaCategoryType category)
        {
            return category == MediaCategoryType.Movie || category == MediaCategoryType.CameraVideo || category == MediaCategoryType.HomeVideos ? video : audio;
        }

        public IEncodeParams GetEncodeParams(MediaType sourceMediaType, MediaCategoryType toCategory)
        {
            return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, sourceMediaType, MobilePlatformID.Android);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
