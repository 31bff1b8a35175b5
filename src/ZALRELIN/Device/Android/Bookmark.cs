/*
 * Represents one browser bookmark and turns its pending change into a device request. GetSaveTask
 * picks add, remove or update from ItemState and wraps an IQ set packet in a DataItemIQQueryTask.
 * Save starts that task on the owner's session, but callers can also take the task from
 * GetSaveTask without starting it.
 */
namespace ZALRELIN.Device.Android
{
    using ZALRELIN.Device.Android.Protocols.Packets;
    using ZALRELIN.Device.Base;

    internal class Bookmark: BaseBookmark<BaseBookmarkRecord>, IBookmark, IThumbnailMedia
    {
        private BookmarkManager owner;

        /// <summary>
        /// Writes the given values into Record, for bookmarks created locally. The second
        /// constructor wraps an existing record unchanged.
        /// </summary>
        public Bookmark(BookmarkManager owner, string title, string url, int parentId, BookmarkType type)
	    {
            this.owner = owner;
            this.Record.title = title;
            this.Record.parentid = parentId;
            this.Record.url = url;
            this.Record.type = type;
	    }

        internal Bookmark(BookmarkManager owner, BaseBookmarkRecord record)
            :
            base(record)
	    {
            this.owner = owner;
	    }

        #region Implementation of IBookmark
        public bool IsLocal
        {
            get;
            set;
        }
        #endregion

        #region Implementation of IMobileSync (IDataItem)

        /// <summary>
        /// 使用同步方式保存指定项
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // The task is null when there is nothing to send, so Save starts nothing and returns
            // null.
            IQQueryTask task = GetSaveTask(callback, userState);
            if (task != null)
                task.Start(owner.Device.Session);
            return task;
        }

        public IQQueryTask GetSaveTask( SyncItemCompletedHandler completed, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Added:
                    // Only adds get OnAddItem, which accepts changes once the device answers with
                    // a response.
                    return GetSaveTask(MediaAction.add, OnAddItem, completed, userState);
                case DataItemState.Deleted:
                    // With id 0 no remove request is built. The deletion is accepted locally,
                    // completed is called at once with Success and Delete, and the break falls
                    // through to return null.
                    if (this.Id == 0)
                    {
                        AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Success, 0, string.Empty, SyncItemAction.Delete));
                        break;
                    }
                    else
                    {
                        return GetSaveTask(MediaAction.remove, null, completed, userState);
                    }
                case DataItemState.Modified:
                    return GetSaveTask(MediaAction.update, null, completed, userState);
            }
            return null;
        }
        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket iq = new IQPacket(IQPacketType.set, new BookmarkgQuery(action, GetbookmarkItem(this.Record)));
            return new DataItemIQQueryTask(this, iq, callback, completed, userState);
        }

        private BookmarkItem GetbookmarkItem(BaseBookmarkRecord record)
        {
            // Only id, title and url are copied from the record. Parentid and type are not sent,
            // and bookmark is always set to 1.
            var item = new BookmarkItem();
            item.id = record.id;
            item.title = record.title;
            item.url = record.url;
            item.bookmark = 1;
            return item;
        }

        private void OnAddItem(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                AcceptChanges();
            }
        }
        #endregion
    }
}
