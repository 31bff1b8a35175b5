using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A photo an album of an iPhone's library holds: the photo (Media) and the folder of the
    /// library it stands in (Folder), found by its id.
    /// </summary>
    internal class IOSFavoriteItem : DataItem<IOSFavoriteItemRecord>, IFavoriteItem
    {
        public IOSFavoriteItem(IOSFavoriteItemRecord record)
            : base(record)
        {
        }

        public object Id { get { return this.Record.id; } }
        public object MediaId { get { return this.Record.mediaId; } }
        public object FolderId { get { return this.Folder == null ? null : this.Folder.Id; } }
        public IMedia Media { get; set; }
        public IMediaFolder Folder { get; set; }

        public int Order
        {
            get { return this.Record.order; }
            set { this.Record.order = value; }
        }
    }
}
