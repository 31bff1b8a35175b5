/*
 * Loads bookmark records from a backup bookmark database and adds them to the owning manager's
 * bookmark list, skipping any record whose id is already in the list. OnWork opens a BookmarkDB
 * for the path and the device version, reads every item and hands the list to PureBackup. Two
 * merge routines combine backup records with bookmarks already held from the sync source. Both
 * first shift backup ids and parent ids above the list's SyncMaxId, then match records to sync
 * bookmarks through the key built by MakeKey. MergeSyncBackup folds matching records, whose
 * ancestor chains also match, into the existing sync items; SimpleMergeSyncBackup rebuilds the
 * list from the backup plus the sync bookmarks that have no backup counterpart.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BookmarkDBParseTask : AsyncTask
    {
        /// <summary>
        /// Manager whose Bookmarks list receives the records and whose Device version is passed to
        /// the database reader.
        /// </summary>
        BookmarkManager owner;
        string dbPath;
        public BookmarkDBParseTask(BookmarkManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        protected override bool OnWork(object workUserState)
        {
            return LoadDBInfo();
        }
        private bool LoadDBInfo()
        {
            bool isSuccess;
            // The using block disposes the database even if LoadBookmarks throws.
            using (IBookmarkDB dbHelper = new BookmarkDB(dbPath, owner.Device.Version, false))
            {
                isSuccess = LoadBookmarks(dbHelper);
            }
            return isSuccess;
        }

        #region backup
        /// <summary>
        /// A null or empty list leaves the bookmark list unchanged. When two records share an id,
        /// only the first is added, because Find sees that item on the second check.
        /// </summary>
        private void PureBackup(IList<BaseIOSBookmarkRecord> bookmarksList)
        {
            if (bookmarksList != null && bookmarksList.Count > 0)
            {
                foreach (BaseIOSBookmarkRecord bookmarkItem in bookmarksList)
                {
                    if (owner.Bookmarks.Find(bookmarkItem.id) == null)
                    {
                        Bookmark item = new Bookmark(owner, bookmarkItem);
                        owner.Bookmarks.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
            }
        }
        /// <summary>
        /// Example of the id shift: with SyncMaxId 120, a record with id 5 and parentid 1 becomes
        /// id 126 and parentid 122. The records passed in are changed in place, and a later record
        /// with the same key replaces an earlier one in the dictionary.
        /// </summary>
        private void SimpleMergeSyncBackup(IList<BaseIOSBookmarkRecord> bakbookmarksList)
        {
            Dictionary<string, BaseIOSBookmarkRecord> bakID2RecordDict = new Dictionary<string, BaseIOSBookmarkRecord>();
            foreach (var bookmarkItem in bakbookmarksList)
            {
                bookmarkItem.id += owner.Bookmarks.SyncMaxId + 1;
                bookmarkItem.parentid += owner.Bookmarks.SyncMaxId + 1;
                string backupBookmarkKey = owner.Bookmarks.MakeKey(bookmarkItem);
                bakID2RecordDict[backupBookmarkKey] = bookmarkItem;
            }
            // Only plain bookmarks from the current list are kept as candidates to be re-added;
            // folders are dropped when the list is cleared.
            List<Bookmark> bookmarks = new List<Bookmark>();
            foreach (var bookmarkItem in owner.Bookmarks)
            {
                if (bookmarkItem.Type == BookmarkType.Bookmark)
                {
                    bookmarks.Add(bookmarkItem);
                }
            }
            // The list must be cleared before PureBackup, which skips any id it already finds in
            // the list.
            owner.Bookmarks.ListClear();
            owner.Bookmarks.AcceptChanges();

            PureBackup(bakbookmarksList);
            // A kept sync bookmark whose key matches a backup record is left out, because the
            // backup version has already been inserted.
            foreach (var bookmarkItem in bookmarks)
            {
                string backupBookmarkKey = owner.Bookmarks.MakeKey(bookmarkItem.Record);
                if (!bakID2RecordDict.ContainsKey(backupBookmarkKey))
                {
                    owner.Bookmarks.ListAdd(bookmarkItem);
                }
            }
            owner.Bookmarks.AcceptChanges();
        }
        /// <summary>
        /// Builds a lookup of backup records by shifted id and a parent-to-children index. It then
        /// walks the records. A record whose key matches a sync bookmark with matching ancestors is
        /// merged into that bookmark. Every other record is inserted as a new bookmark.
        /// </summary>
        private void MergeSyncBackup(IList<BaseIOSBookmarkRecord> bakbookmarksList)
        {
            Dictionary<int, BaseIOSBookmarkRecord> bakID2RecordDict = new Dictionary<int, BaseIOSBookmarkRecord>();
            Dictionary<int, List<BaseIOSBookmarkRecord>> folderId2Childrens = new Dictionary<int, List<BaseIOSBookmarkRecord>>();
            foreach (var bookmarkItem in bakbookmarksList)
            {
                bookmarkItem.id += owner.Bookmarks.SyncMaxId + 1;
                bookmarkItem.parentid += owner.Bookmarks.SyncMaxId + 1;
                bakID2RecordDict[bookmarkItem.id] = bookmarkItem;
                if (!folderId2Childrens.ContainsKey(bookmarkItem.parentid))
                {
                    folderId2Childrens[bookmarkItem.parentid] = new List<BaseIOSBookmarkRecord>();
                }
                folderId2Childrens[bookmarkItem.parentid].Add(bookmarkItem);
            }
            // Holds ids already inserted or handled by Merge, including children inserted under a
            // synced folder. This keeps either pass from inserting them again.
            Dictionary<int, bool> hasAddedDic = new Dictionary<int, bool>();
            // Records already merged or inserted, including children that Merge handled while
            // merging their folder, are skipped here.
            foreach (var bookmarkIdPair in bakID2RecordDict)
            {
                if (!hasAddedDic.ContainsKey(bookmarkIdPair.Key))
                {
                    BaseIOSBookmarkRecord bakRecord = bookmarkIdPair.Value;
                    string backupBookmarkKey = owner.Bookmarks.MakeKey(bakRecord);
                    Bookmark syncBookmark = null;
                    owner.Bookmarks.fastFindSyncDict.TryGetValue(backupBookmarkKey, out syncBookmark);

                    if (syncBookmark != null)
                    {
                        // Same key is not enough for a merge: the ancestor chains must also match,
                        // or the record is inserted as a separate bookmark.
                        if (SameBackupSync(bakRecord, bakID2RecordDict, syncBookmark))
                        {
                            BaseIOSBookmarkRecord parentBakIosRecord = null;
                            bakID2RecordDict.TryGetValue(bakRecord.parentid, out parentBakIosRecord);
                            string bakparentpath = string.Empty;
                            if (parentBakIosRecord != null)
                            {
                                bakparentpath = parentBakIosRecord.title;
                            }
                            Loger.Trace("<iCloudBackupAndSync_Bookmark> sync has exist skip. title:" + bakRecord.title + ",parent:" + bakparentpath);
                            Merge(bakRecord, folderId2Childrens, syncBookmark, ref hasAddedDic);
                            continue;
                        }
                        else
                        {
                            string bakparentpath = string.Empty;
                            BaseIOSBookmarkRecord parentBakIosRecord = null;
                            bakID2RecordDict.TryGetValue(bakRecord.parentid, out parentBakIosRecord);
                            // Walks up the backup parents, nearest first, so a parent "News"
                            // inside "Favorites" gives the path "_News_Favorites". The walk stops
                            // at the first parentid that is not a backup record.
                            while (parentBakIosRecord != null)
                            {
                                bakparentpath = bakparentpath + "_" + parentBakIosRecord.title;
                                var tmpRecord = parentBakIosRecord;
                                parentBakIosRecord = null;
                                bakID2RecordDict.TryGetValue(tmpRecord.parentid, out parentBakIosRecord);
                            }

                            string syncparentpath = string.Empty;
                            Bookmark parentSyncBookmark = null;
                            // Builds the same kind of path for the sync bookmark by walking
                            // ParentId through the sync id lookup.
                            owner.Bookmarks.fastFindSyncDictByID.TryGetValue(syncBookmark.ParentId, out parentSyncBookmark);
                            while (parentSyncBookmark != null)
                            {
                                syncparentpath = syncparentpath + "_" + parentSyncBookmark.Title;
                                var tmpParentBookmark = parentSyncBookmark;
                                parentSyncBookmark = null;
                                owner.Bookmarks.fastFindSyncDictByID.TryGetValue(tmpParentBookmark.ParentId, out parentSyncBookmark);
                            }

                            Loger.Trace("<iCloudBackupAndSync_Bookmark> Bookmark same but parent not same title:" + bakRecord.title + ",bak parent:" + bakparentpath + ",sync parent:" + syncparentpath);
                        }
                    }


                    // Reached when no sync bookmark has this key, or when one has it but its
                    // ancestors differ.
                    Bookmark bookmark = new Bookmark(owner, bakRecord);//backup insert
                    owner.Bookmarks.ListAdd(bookmark);
                    bookmark.AcceptChanges();
                    hasAddedDic[bakRecord.id] = true;
                }
            }
        }

        /// <summary>
        /// Marks the backup record as handled. A backup folder with children merges its children
        /// into the sync folder one by one. A childless folder or a plain bookmark copies only
        /// position and special type onto the sync item. A folder that has children does not get
        /// its position or special type copied.
        /// </summary>
        private void Merge(BaseIOSBookmarkRecord bakRecord, Dictionary<int, List<BaseIOSBookmarkRecord>> folderId2Childrens, Bookmark synbookmark, ref Dictionary<int, bool> hasAddedDic)
        {
            hasAddedDic[bakRecord.id] = true;
            if (bakRecord.type == BookmarkType.Folder)
            {
                List<BaseIOSBookmarkRecord> children = null;
                folderId2Childrens.TryGetValue(bakRecord.id, out children);
                if (children != null)//childrens
                {
                    foreach (BaseIOSBookmarkRecord bakChildRecord in children)
                    {
                        if (hasAddedDic.ContainsKey(bakChildRecord.id))
                        {
                            // Inserted by the top-level pass before this folder was merged: it
                            // moves under the synced folder, as the else branch below puts it.
                            Bookmark added = owner.Bookmarks.Find(bakChildRecord.id);
                            // Moves the child under the sync folder only if it is somewhere else,
                            // so ChildrenCount is not raised twice for the same child.
                            if (added != null && added.ParentId != synbookmark.Id)
                            {
                                added.ParentId = synbookmark.Id;
                                synbookmark.ChildrenCount++;
                            }
                            continue;
                        }
                        hasAddedDic[bakChildRecord.id] = true;
                        string backupBookmarkKey = owner.Bookmarks.MakeKey(bakChildRecord);
                        Bookmark syncBookmark = null;
                        owner.Bookmarks.fastFindSyncDict.TryGetValue(backupBookmarkKey, out syncBookmark);
                        // A sync item with the same key counts as a match only when it sits
                        // directly in this sync folder; a match elsewhere leads to a new insert.
                        if (syncBookmark != null && syncBookmark.ParentId == synbookmark.Id)
                        {
                            Merge(bakChildRecord, folderId2Childrens, syncBookmark, ref hasAddedDic);
                        }
                        else
                        {
                            Bookmark child = new Bookmark(owner, bakChildRecord);
                            owner.Bookmarks.ListAdd(child);//backup insert
                            child.AcceptChanges();
                            // The backup folder was merged rather than inserted, so its shifted id
                            // is not a parent in the list, and the child is attached to the sync
                            // folder instead.
                            child.ParentId = synbookmark.Id;

                            synbookmark.ChildrenCount++;
                        }
                    }
                }
                else //Empty Folder
                {
                    synbookmark.Position = bakRecord.position;
                    synbookmark.SpecialType = bakRecord.specialtype;
                }
            }
            else //bookmark
            {
                synbookmark.Position = bakRecord.position;
                synbookmark.SpecialType = bakRecord.specialtype;
            }
        }

        /// <summary>
        /// Compares ancestor chains recursively. Two nulls are the same, and exactly one null is
        /// different. Otherwise it steps both sides up one level and compares again. The sync side
        /// at each level is the sync item whose key matches the backup ancestor, which need not be
        /// the sync bookmark's own parent. Example: a top-level backup record matches only a sync
        /// bookmark whose ParentId is absent from fastFindSyncDictByID.
        /// </summary>
        private bool SameBackupSync(BaseIOSBookmarkRecord bakRecord, Dictionary<int, BaseIOSBookmarkRecord> bakID2RecordDict, Bookmark synbookmark)
        {
            bool same = false;
            if (synbookmark == null && bakRecord == null)
            {
                same = true;
            }
            else if (synbookmark != null && bakRecord != null)
            {
                BaseIOSBookmarkRecord bakParentRecord = null;
                bakID2RecordDict.TryGetValue(bakRecord.parentid, out bakParentRecord);
                Bookmark synParentBookmark = null;
                if (bakParentRecord != null)
                {
                    string backupParentBookmarkKey = owner.Bookmarks.MakeKey(bakParentRecord);
                    owner.Bookmarks.fastFindSyncDict.TryGetValue(backupParentBookmarkKey, out synParentBookmark);
                }
                else
                {
                    // With no backup parent, the sync side steps to its real parent by id; if one
                    // exists, the next call compares it with null and returns false.
                    owner.Bookmarks.fastFindSyncDictByID.TryGetValue(synbookmark.ParentId, out synParentBookmark);
                }
                same = SameBackupSync(bakParentRecord, bakID2RecordDict, synParentBookmark);
            }
            return same;
        }
        #endregion

        /// <summary>
        /// The items are copied into a List because the interface's GetItems yields an IEnumerable,
        /// while PureBackup takes an IList. The result is true whenever GetItems returns.
        /// </summary>
        private bool LoadBookmarks(IBookmarkDB dbHelper)
        {
            PureBackup(new List<BaseIOSBookmarkRecord>(dbHelper.GetItems()));
            return true;
        }
    }
}
