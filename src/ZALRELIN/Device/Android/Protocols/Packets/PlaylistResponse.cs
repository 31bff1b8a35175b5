using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Playlists, loaded or the answer to a saved playlist.
    /// </summary>
    public class PlaylistResponse : IQResponse
    {
        [XmlElement("item")]
        public PlaylistNode[] items;
    }
}
