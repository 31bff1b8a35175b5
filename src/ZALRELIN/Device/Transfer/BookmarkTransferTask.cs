/*
 * Copies browser bookmarks from one device to another inside a transaction on the destination
 * bookmark manager. Counting considers only plain URL bookmarks (kind None, type Url), and folders
 * are transferred only as parents of selected items. Transfer first recreates the folders that
 * directly contain selected items and records in a shared id map how each source folder id maps to
 * its destination id. It then adds the URL bookmarks under the mapped parents, saves the list and
 * commits. TransferItem reuses a matching destination bookmark when duplicates are checked, and
 * copies thumbnails when enabled.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

using ZALRELIN.Common;
namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Bookmark Transfer Task
    /// </summary>
    public class BookmarkTransferTask : ContentTransferTask
    {
        public BookmarkTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.BrowserMark,
            options, completed, userState)
        {
            // The source list is registered for reading and, when it implements IMobileStatistics,
            // for statistics as well.
            this.sourceReadSync = sourceDevice.BrowserMarkManager.Bookmarks;
            this.sourceStatSync = sourceDevice.BrowserMarkManager.Bookmarks as IMobileStatistics;
        }

        public BookmarkTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        #region ISyncTaskEvents Members

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            // contentCount counts only plain URL bookmarks, so folders and special entries add
            // nothing to it.
            foreach (IBookmark item in sourceDevice.BrowserMarkManager.Bookmarks)
            {
                if (item.Kind == BookmarkKind.None && item.Type == BookmarkType.Url)
                {
                    count++;
                }
            }
            this.contentCount = count;
            if (this.contentCount > 0)
            {
                // The database size is read only when there is at least one bookmark to transfer
                // and the manager exposes its size.
                IMobileResDBSize mobileResDBSize = sourceDevice.BrowserMarkManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }
        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            // Records how many bookmarks the destination already holds before saving.
            this.destExitCount = destDevice.BrowserMarkManager.Bookmarks.Count;
            base.OnPrepareSave(sender, e);
        }

        #endregion

        protected override void InitTasks()
        {
            base.InitTasks();
            // With no explicit selection every source bookmark becomes a candidate; transferCount
            // still counts only plain URLs, so for example 3 folders and 10 URLs give 10.
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.BrowserMarkManager.Bookmarks;
            }
            int count = 0;
            foreach (IBookmark item in transferItems)
            {
                if (item.Kind == BookmarkKind.None && item.Type == BookmarkType.Url)
                {
                    count++;
                }
            }
            this.transferCount = count;
        }

        protected override bool Transfer()
        {
            bool res = true;

            Step = ContentTransferStep.Start;

            IBrowserMarkManager souManager = sourceDevice.BrowserMarkManager;
            IBrowserMarkManager destManager = destDevice.BrowserMarkManager;

            // True when the destination list supports adding items individually, found by masking
            // the supported flags with Add.
            bool supportSmartSync = (((IMobileSync)destManager.Bookmarks).SupportSyncMethods &
                    MobileSyncMethods.Add) == MobileSyncMethods.Add;

            // All destination changes go through this transaction; the finally block commits it on
            // every exit, including the early returns on cancellation or disconnection.
            Transaction trans = BeginTransaction(destManager);
            try
            {
                //struct :  key(oldid) --> value(newid)
                Dictionary<int, int> IdMapDict = new Dictionary<int, int>();

                // find, copy & add sub item first
                {
                    // Used as a set of the parent ids referenced by the selected items; the stored
                    // value 1 is never read.
                    Dictionary<int, int> parentIdMap = new Dictionary<int, int>();
                    foreach (IBookmark item in transferItems)
                    {
                        if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                        {
                            return false;
                        }
                        if (item.ParentId != 0)
                        {
                            parentIdMap[item.ParentId] = 1;
                        }
                    }
                    // Scans the whole source list rather than the selection, so parent folders are
                    // found even when they were not selected; they are added in source order
                    // without progress, filling IdMapDict before their children are added.
                    foreach (IBookmark item in sourceDevice.BrowserMarkManager.Bookmarks)
                    {
                        if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                        {
                            return false;
                        }
                        if (item.Type == BookmarkType.Folder &&
                            parentIdMap.ContainsKey(item.Id))
                        {
                            this.TransferItem(item, destManager, IdMapDict,
                                supportSmartSync, false, ref res);
                        }
                    }
                }

                // Second pass: only plain URL bookmarks are transferred, with progress, each
                // placed under the destination id mapped from its source parent.
                foreach (IBookmark item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (item.Kind == BookmarkKind.None && item.Type == BookmarkType.Url)
                    {
                        // The count is raised before TransferItem, so a bookmark that is matched
                        // to an existing destination entry also counts as succeeded.
                        this.SucceededCount++;

                        this.TransferItem(item, destManager, IdMapDict,
                             supportSmartSync, true, ref res);
                    }
                }


                // auto save
                curTask = destManager.Bookmarks.Save(null/*some provider may need to compelte statistic*/,
                    null, null);
                // The save runs with no provider and no callback, and its outcome is folded into
                // res.
                if (curTask != null)
                {
                    res &= ExecuteTask(curTask);
                    this.curTask = null;
                }
            }
            finally
            {
                res &= Commit(trans, 0);
                // Any failure, including a failed commit, discards the pending changes on the
                // destination list.
                if (!res)
                {
                    destManager.Bookmarks.RejectChanges();
                }
            }
            return res;
        }

        /// <summary>
        /// add a item to destManager
        /// </summary>
        /// <param name="item">source item to add</param>
        /// <param name="destManager"></param>
        /// <param name="IdMapDict">map for domanin parent id link</param>
        /// <param name="supportSmartSync"></param>
        /// <param name="updateProgress"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private IBookmark TransferItem(IBookmark item, IBrowserMarkManager destManager,
            Dictionary<int, int> IdMapDict, bool supportSmartSync, bool updateProgress, ref bool result)
        {
            IBookmark destItem = null;
            int newParentId;
            // Parents missing from the map, including top-level items with ParentId 0, place the
            // new item at the root (id 0).
            if (!IdMapDict.TryGetValue(item.ParentId, out newParentId))
            {
                newParentId = 0; //root item
            }
            // The duplicate search is skipped only when the destination is cleared without merging
            // or skipping duplicates, and never for Favorites entries.
            if (!this.ClearDest || item.Kind == BookmarkKind.Favorites || this.Merge || this.SkipDuplicate)
            {
                destItem = FindSameBookmark(destManager.Bookmarks, item, newParentId);
                if (destItem != null)
                {/* if destItem is folder, the sync engine should merge children item automatic, 
                  * but currently iPhone OS 3.0 don't doing it, so there are pre-find children work above
                  */
                    if (destItem.Type == BookmarkType.Folder)
                    {
                        // A matching destination folder always maps the source id to its own id,
                        // so children added later find their parent.
                        IdMapDict[item.Id] = destItem.Id;
                    }
                    // When the ids differ, destination entries that still carry the source id as
                    // parent are moved under the matched folder; for example source folder 5
                    // matched to destination folder 12 changes those ParentId values from 5 to 12.
                    if (destItem.Type == BookmarkType.Folder &&
                        destItem.Id != item.Id)
                    {
                        //save old-new mapping info
                        IdMapDict[item.Id] = destItem.Id;

                        //need to fix new item id for new items in destManager
                        RemapBookmarksParentId(destManager.Bookmarks, item.Id, destItem.Id);
                    }

                    //assign item to destItem
                    IMobileAssignable assignable = destItem as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    // Only plain URL bookmarks matched during the progress pass count as
                    // duplicates; folders and favorites do not.
                    if (item.Kind != BookmarkKind.Favorites &&
                        item.Type == BookmarkType.Url && updateProgress)
                    {
                        this.duplicatedCount++;
                    }
                    Loger.Warn(string.Format("Transfer skip duplicate bookmark id:{0}", item.Id));
                    return destItem;
                }
            }

            // Added under the mapped parent; a newly added folder is also recorded in the map so
            // its children can find it.
            destItem = destManager.Bookmarks.Add(item.Title, item.Url, newParentId, item.Type);
            if (destItem.Type == BookmarkType.Folder)
            {
                IdMapDict[item.Id] = destItem.Id;
            }

            // When the new item cannot assign itself from the source, the listed fields are copied
            // one by one.
            IMobileAssignable destAssignable = destItem as IMobileAssignable;
            if (destAssignable != null)
            {
                destAssignable.Assign(item);
            }
            else
            {
                destItem.Kind = item.Kind;
                destItem.SpecialType = item.SpecialType;
                destItem.Position = item.Position;
                destItem.ChildrenCount = item.ChildrenCount;
                destItem.Read = item.Read;
            }

            // The thumbnail result is ignored, so a failed thumbnail does not fail the bookmark.
            this.TransferMediaThumbnail(item, destItem, this.inTransaction);
            return destItem;
        }

        /// <summary>
        /// Reads the source thumbnail into a memory buffer and writes it to the destination only
        /// when the read succeeded and produced data. Returns true when thumbnails are off, when
        /// the source gives no task or when nothing was read, and false when the write fails or an
        /// exception is caught and logged.
        /// </summary>
        protected bool TransferMediaThumbnail(IThumbnailMedia sourceMedia, IThumbnailMedia destMedia, bool inTransaction)
        {
            bool result = true;
            if (this.TransferThumbnail)
            {// transfer thumbnail
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        StreamConsumer consumer = new StreamConsumer(stream, false);
                        IAsyncTask task = sourceMedia.GetThumbnail(
                            consumer, MobileDeviceTransferTask.TransferThumbnailSize, null, null);
                        if (task != null)
                        {
                            if (ExecuteTask(task, 0) && stream.Length > 0)
                            {
                                // Rewinds the buffer filled by the read so the provider starts at
                                // its first byte.
                                stream.Position = 0;
                                StreamProvider srcProvider = new StreamProvider(stream, false);
                                task = destMedia.SetThumbnail(srcProvider, null, null);
                                result = ExecuteTask(task, 0);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    Loger.Write(x);
                    result = false;
                }
                return result;
            }
            return result;
        }

        #region helper function

        /// <summary>
        /// find the item in items that has the same special type as bookmark,
        /// or the same parent, type, title and url
        /// </summary>
        /// <param name="items"></param>
        /// <param name="bookmark"></param>
        /// <param name="newParentId"></param>
        /// <returns></returns>
        private IBookmark FindSameBookmark(IBookmarkList items, IBookmark bookmark, int newParentId)
        {
            // A non-None special type matches on its own, ignoring parent, title and url;
            // otherwise all four must be equal. The first match in list order is returned.
            foreach (IBookmark item in items)
            {
                if ((bookmark.SpecialType != BookmarkSpecialType.None &&
                    item.SpecialType == bookmark.SpecialType) ||
                    (item.ParentId == newParentId &&
                    item.Type == bookmark.Type &&
                    item.Title == bookmark.Title && item.Url == bookmark.Url))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// change the parentId of items which's parentId == oldParentId to newParentId
        /// </summary>
        /// <param name="items"></param>
        /// <param name="oldParentId"></param>
        /// <param name="newParentId"></param>
        private void RemapBookmarksParentId(IBookmarkList items, int oldParentId, int newParentId)
        {
            // Changes ParentId in place on the given list; items under any other parent are left
            // as they are.
            foreach (IBookmark item in items)
            {
                if (item.ParentId == oldParentId)
                {
                    item.ParentId = newParentId;
                }
            }
        }

        #endregion

        /// <summary>
        /// Both content managers are the devices' bookmark managers.
        /// </summary>
        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.BrowserMarkManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.BrowserMarkManager; }
        }
    }
}
