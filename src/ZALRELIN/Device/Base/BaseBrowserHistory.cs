using System;
using System.Drawing;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A Safari history visit over its record. Visits are written back by their list through the
    /// history database, so the item itself has no save of its own and no thumbnail.
    /// </summary>
    public abstract class BaseBrowserHistory<T> : DataItem<T>, IBrowserHistory where T : BaseBrowserHistoryRecord, new()
    {
        protected BaseBrowserHistory()
        {
        }

        protected BaseBrowserHistory(T record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            protected internal set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Url
        {
            get { return Record.url; }
            set { Record.url = value; }
        }

        public DateTime VisitTime
        {
            get { return Record.visittime; }
            set { Record.visittime = value; }
        }

        public int VisitCount
        {
            get { return Record.visitcount; }
            set { Record.visitcount = value; }
        }

        public bool LoadSuccessful
        {
            get { return Record.loadsuccessful; }
            set { Record.loadsuccessful = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
