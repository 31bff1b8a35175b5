using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one calendar: add, update or remove (by id).
    /// </summary>
    public class CalendarQuery : IQQuery
    {
        [XmlElement("item")]
        public CalendarNode calendar;

        public CalendarQuery()
        {
        }

        public CalendarQuery(MediaAction action, CalendarNode calendar)
            : base("calendar")
        {
            this.action = action;
            this.calendar = calendar;
        }
    }
}
