using System;
using System.IO;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Safari's bookmarks on an iPhone, read from Bookmarks.db of its backup.
    /// </summary>
    internal class IOSBookmarkManager : IBrowserMarkManager, IMobileResLoadWay
    {
        private readonly BookmarkList bookmarks;

        public IOSBookmarkManager(IOSDevice device)
        {
            this.bookmarks = new BookmarkList(device);
        }

        public IBookmarkList Bookmarks
        {
            get { return this.bookmarks; }
        }

        public MobileResLoadWays LoadWays
        {
            get { return MobileResLoadWays.Backup; }
        }

        /// <summary>
        /// Only read: adding or saving is not supported.
        /// </summary>
        internal class BookmarkList : DataItemList<Bookmark, IBookmark>, IBookmarkList, IMobileReadSync
        {
            private const string DBFile = "HomeDomain/Library/Safari/Bookmarks.db";
            private readonly IOSDevice device;
            private SyncState syncState = SyncState.Initial;

            public BookmarkList(IOSDevice device)
            {
                this.device = device;
            }

            public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
            public SyncState SyncState { get { return this.syncState; } }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                AsyncTask task = new AsyncTask(this.OnLoad, null, completed, userState);
                task.Start();
                return task;
            }

            public IAsyncTask Save(SyncCompletedHandler completed, object userState)
            {
                throw new NotSupportedException("An iPhone's bookmarks are only read.");
            }

            private bool OnLoad(AsyncTask task, object state)
            {
                this.syncState = SyncState.Loading;
                this.device.WaitBackup(task);
                iCloudBackupAndSyncDevice view = this.device.GetBackupView(DBFile);
                BookmarkManager read = new BookmarkManager(view);
                string path = Path.Combine(view.BackupDirectoryInfo.FilePath, DBFile.Replace('/', Path.DirectorySeparatorChar));
                bool success = File.Exists(path) && task.ExecuteTask(new BookmarkDBParseTask(read, path), task.RemainWeight);
                lock (this.SyncRoot)
                {
                    this.ListClear();
                    foreach (Bookmark bookmark in read.Bookmarks)
                    {
                        this.ListAdd(bookmark);
                    }
                }
                this.syncState = success ? SyncState.Loaded : SyncState.Error;
                return success;
            }

            public IBookmark Add(string title, string url, int parentId, BookmarkType type)
            {
                throw new NotSupportedException("An iPhone's bookmarks are only read.");
            }

            public IBookmark Find(int id)
            {
                foreach (Bookmark bookmark in this)
                {
                    if (bookmark.Id == id)
                    {
                        return bookmark;
                    }
                }
                return null;
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                throw new NotSupportedException("An iPhone's bookmarks are only read.");
            }
        }
    }
}
