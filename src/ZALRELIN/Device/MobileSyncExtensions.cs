namespace ZALRELIN.Device
{
    /// <summary>
    /// Look-ups every resource of its kind has (loads by kind are IMobileReadSyncHelper's).
    /// </summary>
    public static class MobileSyncExtensions
    {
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
