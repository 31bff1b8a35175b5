using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One folder of an iOS notes store: an account root or a folder under it.
    /// </summary>
    public class BaseIOSNoteFolderRecord : DataRecord
    {
        public int id;
        public int parentid;
        public string title;
        public string syncid;
        public bool isdelete;
        public string smartjson;
        public DateTime modifyTime;
        public MediaFolderCategory category;
        public MediaFolderKind kind;
    }
}
