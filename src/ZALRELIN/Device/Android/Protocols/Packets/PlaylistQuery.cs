using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one playlist: add, update (its name and members) or remove (by id).
    /// </summary>
    public class PlaylistQuery : IQQuery
    {
        [XmlElement("item")]
        public PlaylistNode playlist;

        public PlaylistQuery()
        {
        }

        public PlaylistQuery(MediaAction action, PlaylistNode playlist)
            : base("playlist")
        {
            this.action = action;
            this.playlist = playlist;
        }
    }
}
