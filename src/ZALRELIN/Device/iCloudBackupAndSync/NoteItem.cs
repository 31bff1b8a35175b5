using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iCloud note, in its folder (Owner), with the attachments to download with it.
    /// </summary>
    class NoteItem : DataItem<BaseNoteRecord>
    {
        private readonly NoteFolder owner;
        private readonly NoteAttachmentList attachments = new NoteAttachmentList();

        public NoteItem(NoteFolder owner, int id, string title, string syncId, DateTime modifiedTime)
        {
            this.owner = owner;
            Record.id = id;
            Record.title = title;
            Record.syncId = syncId;
            Record.addedTime = modifiedTime;
            Record.modifiedTime = modifiedTime;
        }

        public NoteFolder Owner
        {
            get { return owner; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string SyncId
        {
            get { return Record.syncId; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Content
        {
            get { return Record.content; }
            set { Record.content = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public NoteAttachmentList Attachments
        {
            get { return attachments; }
        }

        internal class NoteAttachmentList : DataItemList<NoteAttachment, NoteAttachment>
        {
            public NoteAttachment Add(string fileName, string downloadUrl, long size)
            {
                NoteAttachment attachment = new NoteAttachment(Count + 1, fileName, downloadUrl, size);
                Add(attachment);
                return attachment;
            }
        }
    }
}
