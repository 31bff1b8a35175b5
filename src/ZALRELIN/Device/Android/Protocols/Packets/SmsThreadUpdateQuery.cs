using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one message thread: add, update or remove (by id).
    /// </summary>
    public class SmsThreadUpdateQuery : IQQuery
    {
        [XmlElement]
        public SmsThreadNode thread;

        public SmsThreadUpdateQuery()
        {
        }

        public SmsThreadUpdateQuery(MediaAction action, SmsThreadNode thread)
            : base("sms")
        {
            this.action = action;
            this.thread = thread;
        }
    }
}
