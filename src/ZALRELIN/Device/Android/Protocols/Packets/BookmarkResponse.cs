using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Bookmarks, a loaded page or the answer to a saved bookmark.
    /// </summary>
    public class BookmarkResponse : IQResponse
    {
        [XmlElement("item")]
        public BookmarkItem[] items;
    }
}
