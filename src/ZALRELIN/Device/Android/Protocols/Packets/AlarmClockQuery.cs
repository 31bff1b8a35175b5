using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one alarm clock: add, update or remove (by id).
    /// </summary>
    public class AlarmClockQuery : IQQuery
    {
        [XmlElement("item")]
        public AlarmPacket alarm;

        public AlarmClockQuery()
        {
        }

        public AlarmClockQuery(MediaAction action, AlarmPacket alarm)
            : base("alarm")
        {
            this.action = action;
            this.alarm = alarm;
        }
    }
}
