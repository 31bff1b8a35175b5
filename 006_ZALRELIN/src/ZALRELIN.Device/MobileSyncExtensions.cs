namespace ZALRELIN.Device
{
    /// <summary>
    /// Loads and look-ups every resource of its kind has.
    /// </summary>
    public static class MobileSyncExtensions
    {
        /// <summary>
        /// Loads the resource, unless kind keeps a finished load (Normal, FromCache) and it is
        /// loaded.
        /// </summary>
        public static IAsyncTask Load(this IMobileReadSync sync, SyncLoadKind kind)
        {
            if (kind == SyncLoadKind.Normal && sync.SyncState == SyncState.Loaded)
                return new DummyAsyncTask(true, string.Empty);
            return sync.Load(null, null);
        }

        /// <summary>
        /// The playlist titled name; one is added when there is none.
        /// </summary>
        public static IPlaylist CheckAdd(this IPlaylists playlists, string name)
        {
            foreach (IPlaylist playlist in playlists)
            {
                if (playlist.Title == name)
                    return playlist;
            }
            return playlists.Add(name);
        }
    }
}
