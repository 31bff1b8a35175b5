namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One browser bookmark; bookmark is 1 for a bookmark, 0 for a history entry.
    /// </summary>
    public class BookmarkItem
    {
        public int id;
        public string title;
        public string url;
        public int bookmark;
    }
}
