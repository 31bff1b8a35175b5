using System.Collections.Generic;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The bookmarks of the iCloud data. The synced bookmarks are also kept in two lookups, by
    /// MakeKey and by id, so those read from a backup can be matched against them.
    /// </summary>
    internal class BookmarkList : DataItemList<Bookmark, IBookmark>
    {
        internal readonly Dictionary<string, Bookmark> fastFindSyncDict = new Dictionary<string, Bookmark>();
        internal readonly Dictionary<int, Bookmark> fastFindSyncDictByID = new Dictionary<int, Bookmark>();

        /// <summary>
        /// The highest id among the synced bookmarks, 0 without any.
        /// </summary>
        public int SyncMaxId
        {
            get
            {
                int max = 0;
                foreach (int id in fastFindSyncDictByID.Keys)
                {
                    if (id > max)
                    {
                        max = id;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Linear scan; null when no bookmark has the id.
        /// </summary>
        public Bookmark Find(int id)
        {
            foreach (Bookmark item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// What makes two bookmarks the same whatever their ids: kind, title and address.
        /// </summary>
        public string MakeKey(BaseIOSBookmarkRecord record)
        {
            return string.Format("{0}|{1}|{2}", (int)record.type, record.title, record.url);
        }
    }
}
