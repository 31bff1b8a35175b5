namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One browser bookmark or bookmark folder.
    /// </summary>
    public class BaseBookmarkRecord : DataRecord
    {
        public int id;
        public int parentid;
        public string title;
        public string url;
        public BookmarkType type;
        public BookmarkKind kind;
        public BookmarkSpecialType specialtype;
        public int childrencount;
        public int position;
        public bool read;
    }
}
