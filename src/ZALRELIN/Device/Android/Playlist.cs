using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A playlist of the phone's media store. Its save sends it whole, its name and members: an
    /// add (answered with the phone's id, which it then takes), an update when it or its members
    /// changed, or a remove.
    /// </summary>
    class Playlist : DataItem<Playlist.PlaylistRecord>, IPlaylist
    {
        private readonly MusicManager owner;
        private readonly PlaylistItemList items = new PlaylistItemList();

        public Playlist(MusicManager owner, string name)
        {
            this.owner = owner;
            Record.name = name;
            Record.addedTime = Record.modifiedTime = DateTime.Now;
        }

        public Playlist(MusicManager owner, PlaylistNode node)
        {
            this.owner = owner;
            Record.id = node.id;
            Record.name = node.name;
            foreach (int member in node.members ?? new int[0])
                items.ListAdd(new PlaylistItem(member, items.Count));
            items.AcceptChanges();
        }

        public object Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Library; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.CanAll; }
        }

        public MediaFolderKind Kind
        {
            get { return MediaFolderKind.Normal; }
        }

        public PlaylistType Type
        {
            get { return PlaylistType.None; }
        }

        public object ParentId
        {
            get { return null; }
        }

        public int PlayOrder
        {
            get { return 0; }
        }

        public byte[] SmartCriteria
        {
            get { return null; }
        }

        public byte[] SmartInfo
        {
            get { return null; }
        }

        public bool IsSmart
        {
            get { return false; }
        }

        public IPlaylistItems Items
        {
            get { return items; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(owner.Device.Session);
            return task;
        }

        /// <summary>
        /// Null for a playlist that is unchanged, members and all.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MediaAction action = ItemState == DataItemState.Added ? MediaAction.add
                : ItemState == DataItemState.Deleted ? MediaAction.remove
                : ItemState == DataItemState.Modified || items.GetChanges().Length > 0 ? MediaAction.update : MediaAction.none;
            if (action == MediaAction.none)
                return null;
            PlaylistNode node = new PlaylistNode { id = Record.id, name = Title, members = action == MediaAction.remove ? null : items.MediaIds() };
            return new DataItemIQQueryTask(this, new IQPacket(IQPacketType.set, new PlaylistQuery(action, node)), OnSaved, completed, userState);
        }

        private void OnSaved(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
                return;
            PlaylistResponse response = e.GetResponse<PlaylistResponse>();
            if (ItemState == DataItemState.Added && response.items != null && response.items.Length > 0)
                Record.id = response.items[0].id;
            items.AcceptChanges();
            AcceptChanges();
        }

        internal class PlaylistRecord : DataRecord
        {
            public int id;
            public string name;
            public DateTime addedTime;
            public DateTime modifiedTime;
        }
    }
}
