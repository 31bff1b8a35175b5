using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one message: add, update or remove (by id).
    /// </summary>
    public class SmsUpdateQuery : IQQuery
    {
        [XmlElement]
        public SmsNode sms;

        public SmsUpdateQuery()
        {
        }

        public SmsUpdateQuery(MediaAction action, SmsNode sms)
            : base("sms")
        {
            this.action = action;
            this.sms = sms;
        }
    }
}
