namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A Safari bookmark over its record. Bookmarks are written back by their list, so the item
    /// has no save of its own and no thumbnail.
    /// </summary>
    public abstract class BaseIOSBookmark<T> : BaseBookmark<T>, IBookmark where T : BaseIOSBookmarkRecord, new()
    {
        protected BaseIOSBookmark()
        {
        }

        protected BaseIOSBookmark(T record)
            : base(record)
        {
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
