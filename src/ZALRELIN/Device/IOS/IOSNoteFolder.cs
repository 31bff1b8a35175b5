using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A folder of an iPhone's notes, with its notes.
    /// </summary>
    internal class IOSNoteFolder : DataItem<BaseIOSNoteFolderRecord>, INoteFolder
    {
        public IOSNoteFolder(BaseIOSNoteFolderRecord record)
            : base(record)
        {
            this.Notes = new NoteList();
        }

        public NoteList Notes { get; private set; }
        public INoteItemList Items { get { return this.Notes; } }
        public int ParentId { get { return this.Record.parentid; } }
        public string SmartJson { get { return this.Record.smartjson; } }
        public DateTime ModifyTime { get { return this.Record.modifyTime; } }
        public MediaFolderCategory Category { get { return this.Record.category; } }
        public MediaFolderKind Kind { get { return this.Record.kind; } }
        public MediaAttributes Attributes { get { return default(MediaAttributes); } }

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's notes are only read.");
        }

        internal class NoteList : DataItemList<IOSNote, INoteItem>, INoteItemList
        {
            public INoteItem Add(string title, string content)
            {
                throw new NotSupportedException("An iPhone's notes are only read.");
            }

            public INoteItem Find(int id)
            {
                foreach (IOSNote note in this)
                {
                    if (note.Id == id)
                    {
                        return note;
                    }
                }
                return null;
            }
        }
    }
}
