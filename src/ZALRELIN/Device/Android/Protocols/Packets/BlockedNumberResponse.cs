using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Blocked numbers, a loaded page or the answer to an added number (with the phone's id).
    /// </summary>
    public class BlockedNumberResponse : IQResponse
    {
        [XmlElement("item")]
        public BlockedNumberItem[] items;
    }
}
