using System.Drawing;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A browser bookmark over its record; the platform's bookmark saves itself. Bookmarks have no
    /// thumbnail: asking for one gives no task.
    /// </summary>
    public abstract class BaseBookmark<T> : DataItem<T> where T : BaseBookmarkRecord, new()
    {
        protected BaseBookmark()
        {
        }

        protected BaseBookmark(T record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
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

        public int ParentId
        {
            get { return Record.parentid; }
            set { Record.parentid = value; }
        }

        public BookmarkType Type
        {
            get { return Record.type; }
            set { Record.type = value; }
        }

        public BookmarkSpecialType SpecialType
        {
            get { return Record.specialtype; }
            set { Record.specialtype = value; }
        }

        public BookmarkKind Kind
        {
            get { return Record.kind; }
            set { Record.kind = value; }
        }

        public int ChildrenCount
        {
            get { return Record.childrencount; }
            set { Record.childrencount = value; }
        }

        public int Position
        {
            get { return Record.position; }
            set { Record.position = value; }
        }

        public bool Read
        {
            get { return Record.read; }
            set { Record.read = value; }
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
