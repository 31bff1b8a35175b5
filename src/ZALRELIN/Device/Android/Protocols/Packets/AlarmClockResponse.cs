using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Alarm clocks, a loaded page or the answer to a saved alarm.
    /// </summary>
    public class AlarmClockResponse : IQResponse
    {
        [XmlElement("item")]
        public AlarmPacket[] items;
    }
}
