using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// A playlist of the phone's media store: its name and the media store ids of its members, in
    /// play order.
    /// </summary>
    public class PlaylistNode
    {
        public int id;
        public string name;

        [XmlArray("members"), XmlArrayItem("audioid")]
        public int[] members;
    }
}
