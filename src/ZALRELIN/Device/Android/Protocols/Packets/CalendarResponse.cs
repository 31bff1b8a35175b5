using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The phone's calendars, or the answer to a saved calendar.
    /// </summary>
    public class CalendarResponse : IQResponse
    {
        [XmlElement("item")]
        public CalendarNode[] items;
    }
}
