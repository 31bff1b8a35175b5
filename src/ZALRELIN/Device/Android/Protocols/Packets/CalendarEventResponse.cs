using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Calendar events, a loaded page or the answer to a saved event.
    /// </summary>
    public class CalendarEventResponse : IQResponse
    {
        [XmlElement("item")]
        public CalendarEventNode[] items;
    }
}
