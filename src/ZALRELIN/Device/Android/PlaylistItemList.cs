namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The members of a playlist, in play order.
    /// </summary>
    class PlaylistItemList : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        /// <summary>
        /// The member of that media; a media already in the playlist is not added again.
        /// </summary>
        public IPlaylistItem Add(object mediaId)
        {
            IPlaylistItem item = FindById(mediaId);
            if (item == null)
                base.Add(item = new PlaylistItem(mediaId, Count));
            return item;
        }

        public IPlaylistItem FindById(object id)
        {
            foreach (PlaylistItem item in this)
            {
                if (object.Equals(item.Id, id) && item.ItemState != DataItemState.Deleted)
                    return item;
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            IPlaylistItem item = FindById(id);
            return item != null && Remove(item);
        }

        /// <summary>
        /// The media ids of the members that are not deleted.
        /// </summary>
        internal int[] MediaIds()
        {
            System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
            foreach (PlaylistItem item in this)
            {
                if (item.ItemState != DataItemState.Deleted)
                    ids.Add(System.Convert.ToInt32(item.MediaId));
            }
            return ids.ToArray();
        }
    }
}
