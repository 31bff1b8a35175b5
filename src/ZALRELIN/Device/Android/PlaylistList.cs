using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The playlists of the phone's media store, loaded in one request; a save sends each playlist
    /// that changed.
    /// </summary>
    class PlaylistList : ObjectKeyMediaList<Playlist, IPlaylist>, IPlaylists
    {
        private readonly MusicManager owner;

        public PlaylistList(MusicManager owner)
        {
            this.owner = owner;
        }

        public SyncState SyncState { get; private set; }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public IPlaylist Add(string name)
        {
            Playlist playlist = new Playlist(owner, name);
            Add(playlist);
            return playlist;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Loading;
            return owner.Device.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("playlist")), OnLoad, completed, userState);
        }

        /// <summary>
        /// A failed load keeps the playlists there were.
        /// </summary>
        private void OnLoad(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
            {
                SyncState = SyncState.Error;
                return;
            }
            ListClear();
            foreach (PlaylistNode node in e.GetResponse<PlaylistResponse>().items ?? new PlaylistNode[0])
            {
                Playlist playlist = new Playlist(owner, node);
                ListAdd(playlist);
                playlist.AcceptChanges();
            }
            IncVersion();
            SyncState = SyncState.Loaded;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            SyncState = SyncState.Saving;
            MultiIQQueryTask save = new MultiIQQueryTask(owner.Device.Session, delegate(object sender, SyncCompletedEventArgs e)
            {
                SyncState = e.Result == SyncResult.Success ? SyncState.Loaded : SyncState.Error;
            }, allCompleted, userState);
            foreach (Playlist playlist in this)
            {
                IQQueryTask task = playlist.GetSaveTask(itemCompleted, userState);
                if (task != null)
                    save.Add(task);
            }
            save.Start();
            return save;
        }
    }
}
