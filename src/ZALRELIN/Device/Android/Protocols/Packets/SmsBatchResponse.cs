using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Threads and messages: the loaded ones, or the saved ones with the phone's ids (and the
    /// desktop's ids as oldid).
    /// </summary>
    public class SmsBatchResponse : IQResponse
    {
        [XmlElement]
        public SmsThreadNode[] thread;

        [XmlElement]
        public SmsNode[] sms;
    }
}
