using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A Safari bookmark or folder of the iCloud data, read from a backup or from the synced
    /// bookmarks.
    /// </summary>
    internal class Bookmark : BaseIOSBookmark<BaseIOSBookmarkRecord>
    {
        private BookmarkManager owner;

        public Bookmark(BookmarkManager owner, BaseIOSBookmarkRecord record)
            : base(record)
        {
            this.owner = owner;
        }
    }
}
