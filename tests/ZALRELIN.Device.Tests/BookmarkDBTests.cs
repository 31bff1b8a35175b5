using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.Tests
{
    public class BookmarkDBTests
    {
        /// <summary>
        /// Safari's Bookmarks.db: the root, the favourites bar holding Example, the reading list.
        /// </summary>
        internal static string CreateBookmarks(TestDb db)
        {
            return db.Create("Bookmarks.db",
                "create table bookmarks (id integer primary key, parent integer, title text, url text, type integer, num_children integer, " +
                    "order_index integer, editable integer, deletable integer, external_uuid text)",
                "insert into bookmarks values (0, null, 'Root', null, 1, 2, 0, 0, 0, 'ROOT'), (1, 0, 'BookmarksBar', null, 1, 1, 0, 0, 0, 'BAR'), " +
                    "(2, 1, 'Example', 'https://example.com/', 0, 0, 0, 1, 1, 'EX'), (3, 0, 'com.apple.ReadingList', null, 1, 0, 1, 0, 0, 'RL')");
        }

        [Fact]
        public void ListsBookmarksOfABackupAndOfTheSyncedStore()
        {
            using (TestDb db = new TestDb())
            {
                string backup = CreateBookmarks(db);
                using (IBookmarkDB bookmarks = new BookmarkDB(backup, new Version(12, 0), false))
                {
                    BaseIOSBookmarkRecord[] items = bookmarks.GetItems().ToArray();
                    Assert.Equal(new[] { "Favorites", "Reading List", "Example" }, items.Select(i => i.title));
                    Assert.Equal(BookmarkSpecialType.Favorites, items[0].specialtype);
                    Assert.Equal(BookmarkSpecialType.ReadingList, items[1].specialtype);
                    Assert.Equal("https://example.com/", items[2].url);
                    Assert.Equal(1, items[2].parentid);
                }

                string synced = db.Create("bookmarks_sync.db",
                    "create table bookmarks (id integer primary key, parent integer, title text, url text, type integer)",
                    "insert into bookmarks values (1, null, 'Root', null, 1), (2, 0, 'Work', null, 1), (3, 2, 'Wiki', 'https://wiki.example/', 0), " +
                        "(4, 2, 'Docs', 'https://docs.example/', 0)");
                using (BookmarkSyncDB bookmarks = new BookmarkSyncDB(synced))
                {
                    BaseIOSBookmarkRecord work = bookmarks.GetItems().First();
                    Assert.Equal("Work", work.title);
                    Assert.Equal(2, work.childrencount);
                    Assert.Equal(2, bookmarks.GetBookmarksCount());
                }

                BookmarkManager manager = new BookmarkManager(new iCloudBackupAndSyncDevice(new BackupFileInfo(db.Folder), new Version(12, 0)));
                foreach (AsyncTask task in new AsyncTask[] { new BookmarkDBParseTask(manager, backup), new BookmarkSyncDBParseTask(manager, synced) })
                {
                    task.Start();
                    Assert.True(task.WaitDone(10000));
                    Assert.True(task.IsSuccessCompleted, task.ErrorText);
                }
            }
        }
    }
}
