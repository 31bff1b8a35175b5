using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Call log entries, a loaded page or the answer to an added entry (with the phone's id).
    /// </summary>
    public class CallLogResponse : IQResponse
    {
        [XmlElement("item")]
        public CallLogNode[] items;
    }
}
