using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A note of an iPhone; its attachments are not read.
    /// </summary>
    internal class IOSNote : DataItem<BaseNoteRecord>, INoteItem
    {
        private readonly int folderId;

        public IOSNote(BaseNoteRecord record, int folderId)
            : base(record)
        {
            this.folderId = folderId;
        }

        public int FolderId { get { return this.folderId; } }
        public bool Encryption { get { return this.Record.encryption; } }
        public DateTime AddedTime { get { return this.Record.addedTime; } }
        public DateTime ModifiedTime { get { return this.Record.modifiedTime; } }
        public INoteAttachmentList Attachments { get { return null; } }
        public string Author { get; set; }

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

        public string Content
        {
            get { return this.Record.content; }
            set { this.Record.content = value; }
        }

        public string Summary
        {
            get { return this.Record.summary; }
            set { this.Record.summary = value; }
        }

        public string Snippet
        {
            get { return this.Record.snippet; }
            set { this.Record.snippet = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException("An iPhone's notes are only read.");
        }
    }
}
