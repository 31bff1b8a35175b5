using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one bookmark: add, update or remove (by id).
    /// </summary>
    public class BookmarkgQuery : IQQuery
    {
        [XmlElement("item")]
        public BookmarkItem bookmark;

        public BookmarkgQuery()
        {
        }

        public BookmarkgQuery(MediaAction action, BookmarkItem bookmark)
            : base("bookmark")
        {
            this.action = action;
            this.bookmark = bookmark;
        }
    }
}
