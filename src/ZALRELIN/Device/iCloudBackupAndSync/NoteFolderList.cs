namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The note folders of the iCloud data of a device, each known to the service by its syncid.
    /// </summary>
    class NoteFolderList : DataItemList<NoteFolder, NoteFolder>
    {
        private readonly iCloudBackupAndSyncDevice device;

        public NoteFolderList(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Folders are numbered from 1 in the order they are added.
        /// </summary>
        public NoteFolder Add(string title, string syncId)
        {
            NoteFolder folder = new NoteFolder(this, Count + 1, title, syncId);
            Add(folder);
            return folder;
        }

        public NoteFolder FindBySyncId(string syncId)
        {
            foreach (NoteFolder folder in this)
            {
                if (folder.SyncId == syncId)
                {
                    return folder;
                }
            }
            return null;
        }
    }
}
