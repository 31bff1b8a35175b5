using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A folder of iCloud notes.
    /// </summary>
    class NoteFolder : DataItem<BaseIOSNoteFolderRecord>
    {
        private readonly NoteFolderList owner;
        private readonly NoteItemList items;

        public NoteFolder(NoteFolderList owner, int id, string title, string syncId)
        {
            this.owner = owner;
            this.items = new NoteItemList(this);
            Record.id = id;
            Record.title = title;
            Record.syncid = syncId;
        }

        public NoteFolderList Owner
        {
            get { return owner; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string SyncId
        {
            get { return Record.syncid; }
        }

        public NoteItemList Items
        {
            get { return items; }
        }

        internal class NoteItemList : DataItemList<NoteItem, NoteItem>
        {
            private readonly NoteFolder folder;

            public NoteItemList(NoteFolder folder)
            {
                this.folder = folder;
            }

            /// <summary>
            /// Notes are numbered from 1 within their folder.
            /// </summary>
            public NoteItem Add(string title, string syncId, DateTime modifiedTime)
            {
                NoteItem note = new NoteItem(folder, Count + 1, title, syncId, modifiedTime);
                Add(note);
                return note;
            }
        }
    }
}
