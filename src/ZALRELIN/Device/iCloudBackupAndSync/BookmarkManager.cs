namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// Holds the device and its bookmark list.
    /// </summary>
    internal class BookmarkManager : IMobileResManager
    {
        private readonly iCloudBackupAndSyncDevice device;
        private readonly BookmarkList bookmarks = new BookmarkList();

        public BookmarkManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        public BookmarkList Bookmarks
        {
            get { return bookmarks; }
        }
    }
}
