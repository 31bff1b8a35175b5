namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A member of a playlist: a media of the phone's media store, by its id (which is also the
    /// member's id). It is saved with its playlist.
    /// </summary>
    class PlaylistItem : DataItem<PlaylistItem.MemberRecord>, IPlaylistItem
    {
        private IPlayableMedia media;

        public PlaylistItem(object mediaId, int order)
        {
            Record.mediaId = mediaId;
            Record.order = order;
            Record.check = true;
        }

        public object Id
        {
            get { return Record.mediaId; }
        }

        public object MediaId
        {
            get { return Record.mediaId; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        public bool Checked
        {
            get { return Record.check; }
            set { Record.check = value; }
        }

        public IPlayableMedia Media
        {
            get { return media; }
            set
            {
                media = value;
                Record.mediaId = value != null ? value.Id : null;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        internal class MemberRecord : DataRecord
        {
            public object mediaId;
            public int order;
            public bool check;
        }
    }
}
