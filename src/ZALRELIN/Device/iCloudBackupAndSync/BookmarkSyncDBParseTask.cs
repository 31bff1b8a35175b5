/*
 * Reads bookmark rows from a SQLite bookmark database into BaseIOSBookmarkRecord objects, and
 * provides a task that opens that database. BookmarkSyncDB selects every row with a non-null
 * parent. It fills each record with fixed defaults for the fields the table does not supply, gives
 * three top-level folder titles a special type and a display name, and counts plain-bookmark
 * children for each folder. BookmarkSyncDBParseTask opens the database in a using block, and its
 * load step only empties the manager's two sync lookup dictionaries before reporting success.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common.Data;
using System.IO;
using System.Data.SQLite;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BookmarkSyncDB : IBookmarkDB
    {
        protected string dbPath;
        /// <summary>
        /// Opened in the constructor with Unix-epoch UTC dates and WAL journaling, and disposed
        /// through Dispose.
        /// </summary>
        protected SqliteHelper helper;

        public BookmarkSyncDB(string dbPath)
        {
            this.dbPath = dbPath;
            this.helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal,
                SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.LogModuleException);
        }

        /// <summary>
        /// GetItems checks this first, so a missing file gives an empty list instead of a query.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        #region IDisposable
        ~BookmarkSyncDB()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit dispose, the finalizer no longer runs to dispose the helper again.
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (this.helper != null)
            {
                helper.Dispose();
            }
        }
        #endregion

        #region IBookmarkDB
        /// <summary>
        /// Each folder gets one extra count query. For a folder row with id 3, childrencount is the
        /// number of rows with parent 3 whose type column is 0, so subfolders are not counted. A
        /// null or empty query result gives an empty list.
        /// </summary>
        public IList<BaseIOSBookmarkRecord> GetItems()
        {
            var items = new List<BaseIOSBookmarkRecord>();
            if (Exists)
            {
                List<BookmarkSyncDBItem> subItems = this.helper.ExecuteDataList<BookmarkSyncDBItem>(SelectBookmarksSql);
                if (subItems != null && subItems.Count > 0)
                {
                    foreach (var item in subItems)
                    {
                        var bookmarkItem = new BaseIOSBookmarkRecord();
                        item.Fill(bookmarkItem);
                        if (bookmarkItem.type == BookmarkType.Folder)
                        {
                            bookmarkItem.childrencount = GetChildrensCount(bookmarkItem.id);
                        }
                        items.Add(bookmarkItem);
                    }
                }
            }
            return items;
        }

        IEnumerable<BaseIOSBookmarkRecord> IBookmarkDB.GetItems()
        {
            return GetItems();
        }

        /// <summary>
        /// Rows whose parent is null are left out. The parent column is aliased as parentid, the
        /// name of the matching field in BookmarkSyncDBItem.
        /// </summary>
        private static string SelectBookmarksSql = "select id, parent as parentid, title, url, type " +
            " from bookmarks where parent is not null";

        public int GetBookmarksCount()
        {
            return helper.ExecuteIntScalar("select count(*) from bookmarks where type = 0 and parent is not null");
        }

        /// <summary>
        /// Runs over all rows, including those with a null parent that GetItems leaves out.
        /// </summary>
        internal int GetBookmarksMaxId()
        {
            return helper.ExecuteIntScalar("select max(id) from bookmarks ");
        }

        public int GetChildrensCount(int parentid)
        {
            return helper.ExecuteIntScalar("select count(*) from bookmarks where type = 0 and parent=@id",
              new SQLiteParameter("@id", parentid));
        }

        public int UpdateItem(BaseIOSBookmark<BaseIOSBookmarkRecord> item)
        {
            return 0;
        }

        public int ClearAll()
        {
            return 0;
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
        #endregion
        /// <summary>
        /// One row of the bookmark query, with fields named like the selected columns.
        /// </summary>
        private class BookmarkSyncDBItem
        {
            [System.Reflection.Obfuscation]
            public int id;
            [System.Reflection.Obfuscation]
            public int parentid;
            [System.Reflection.Obfuscation]
            public string title;
            [System.Reflection.Obfuscation]
            public string url;
            [System.Reflection.Obfuscation]
            public BookmarkType type;
            /// <summary>
            /// Columns the query does not return get fixed defaults: position 0, no sync id, not
            /// syncable, kind Bookmark, special type Unknown and no icon.
            /// </summary>
            public void Fill(BaseIOSBookmarkRecord item)
            {
                item.id = id;
                item.parentid = parentid;
                item.syncId = string.Empty;
                item.childrencount = 0;
                item.title = title;
                item.url = url;
                item.type = type;
                item.position = 0;
                item.editable = 0;
                item.deletable = 0;
                item.syncable = false;
                item.specialtype = BookmarkSpecialType.Unknown;
                item.kind = BookmarkKind.Bookmark;
                item.icon = null;
                // Only top-level folders with parentid 0 are checked. Each title must match
                // exactly, case included. For example, a folder titled "BookmarksBar" becomes
                // "Favorites" with special type Favorates and kind Folder. Other folders keep kind
                // Bookmark.
                if (parentid == 0 && type == BookmarkType.Folder)
                {
                    if (string.Compare("com.apple.ReadingList", title) == 0)
                    {
                        item.specialtype = BookmarkSpecialType.ReadingList;
                        item.kind = BookmarkKind.Folder;
                        item.title = "Reading List";
                    }
                    else if (string.Compare("BookmarksBar", title) == 0)
                    {
                        item.specialtype = BookmarkSpecialType.Favorates;
                        item.kind = BookmarkKind.Folder;
                        item.title = "Favorites";
                    }
                    else if (string.Compare("com.apple.FrequentlyVisitedSites", title) == 0)
                    {
                        item.specialtype = BookmarkSpecialType.FrequentlyVisitedSites;
                        item.kind = BookmarkKind.Folder;
                        item.title = "Frequently Visited Sites";
                    }
                }
            }
        }
    }


    class BookmarkSyncDBParseTask : AsyncTask
    {
        BookmarkManager owner;
        string dbPath;
        public BookmarkSyncDBParseTask(BookmarkManager owner, string dbPath)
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
            using (IBookmarkDB dbHelper = new BookmarkSyncDB(dbPath))
            {
                isSuccess = LoadBookmarks(dbHelper);
            }
            return isSuccess;
        }
        /// <summary>
        /// The database is not read here. Only the key and id lookups that the merge code searches
        /// are emptied, and the result is always true.
        /// </summary>
        private bool LoadBookmarks(IBookmarkDB dbHelper)
        {
            owner.Bookmarks.fastFindSyncDict.Clear();
            owner.Bookmarks.fastFindSyncDictByID.Clear();
            return true;
        }
    }
}
