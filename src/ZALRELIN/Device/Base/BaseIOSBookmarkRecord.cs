namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One bookmark or bookmark folder of Safari: a browser bookmark's record and what Safari keeps
    /// beside it.
    /// </summary>
    public class BaseIOSBookmarkRecord : BaseBookmarkRecord
    {
        public string syncId;
        public int editable;
        public int deletable;
        public bool syncable;
        public byte[] icon;
    }
}
