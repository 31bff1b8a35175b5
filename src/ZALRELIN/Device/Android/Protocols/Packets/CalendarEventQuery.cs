using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one calendar event: add, update or remove (by id).
    /// </summary>
    public class CalendarEventQuery : IQQuery
    {
        [XmlElement("item")]
        public CalendarEventNode calendarevent;

        public CalendarEventQuery()
        {
        }

        public CalendarEventQuery(MediaAction action, CalendarEventNode calendarevent)
            : base("event")
        {
            this.action = action;
            this.calendarevent = calendarevent;
        }
    }
}
