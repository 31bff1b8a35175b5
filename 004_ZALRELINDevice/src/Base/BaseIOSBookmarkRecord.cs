namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One bookmark or bookmark folder of Safari.
    /// </summary>
    public class BaseIOSBookmarkRecord : DataRecord
    {
        public int id;
        public int parentid;
        public string syncId;
        public string title;
        public string url;
        public BookmarkType type;
        public BookmarkKind kind;
        public BookmarkSpecialType specialtype;
        public int childrencount;
        public int position;
        public int editable;
        public int deletable;
        public bool syncable;
        public bool read;
        public byte[] icon;
    }
}
