using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Safari's Bookmarks.db of a backup, read as records. The root row (no parent) is left out;
    /// the top folders named BookmarksBar and com.apple.ReadingList become the special Favorites
    /// and Reading List folders.
    /// </summary>
    public class BookmarkDB : IBookmarkDB
    {
        protected string dbPath;
        protected Version version;
        protected SqliteHelper helper;

        const string SelectBookmarksSql = "select id, parent as parentid, title, url, type, num_children as childrencount, " +
            "order_index as position, editable, deletable, external_uuid as syncid from bookmarks where parent is not null order by parent, order_index";

        class BookmarkDBItem
        {
            public int id;
            public int parentid;
            public string title;
            public string url;
            public BookmarkType type;
            public int childrencount;
            public int position;
            public int editable;
            public int deletable;
            public string syncid;
        }

        /// <summary>
        /// The file is only read, so needCheckCreateDB changes nothing.
        /// </summary>
        public BookmarkDB(string dbPath, Version version, bool needCheckCreateDB)
        {
            this.dbPath = dbPath;
            this.version = version;
            this.helper = new SqliteHelper(dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc);
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        /// <summary>
        /// Empty when the file is missing.
        /// </summary>
        public IEnumerable<BaseIOSBookmarkRecord> GetItems()
        {
            List<BaseIOSBookmarkRecord> items = new List<BaseIOSBookmarkRecord>();
            if (!Exists)
            {
                return items;
            }
            foreach (BookmarkDBItem row in helper.ExecuteDataList<BookmarkDBItem>(SelectBookmarksSql))
            {
                BaseIOSBookmarkRecord record = new BaseIOSBookmarkRecord();
                record.id = row.id;
                record.parentid = row.parentid;
                record.syncId = row.syncid;
                record.title = row.title;
                record.url = row.url;
                record.type = row.type;
                record.childrencount = row.childrencount;
                record.position = row.position;
                record.editable = row.editable;
                record.deletable = row.deletable;
                record.kind = row.type == BookmarkType.Folder ? BookmarkKind.Folder : BookmarkKind.Bookmark;
                if (row.type == BookmarkType.Folder && row.parentid == 0)
                {
                    if (row.title == "BookmarksBar")
                    {
                        record.specialtype = BookmarkSpecialType.Favorites;
                        record.title = "Favorites";
                    }
                    else if (row.title == "com.apple.ReadingList")
                    {
                        record.specialtype = BookmarkSpecialType.ReadingList;
                        record.title = "Reading List";
                    }
                }
                items.Add(record);
            }
            return items;
        }

        public void Dispose()
        {
            helper.Dispose();
        }
    }
}
