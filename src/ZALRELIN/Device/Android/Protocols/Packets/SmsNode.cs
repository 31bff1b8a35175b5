using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One message of a thread; type is the phone's message box (1 inbox, 2 sent…), date UTC
    /// milliseconds since 1970. An MMS carries its parts, the text part first.
    /// </summary>
    public class SmsNode : DataSubNode
    {
        public int threadid;
        public string address;
        public string subject;
        public string body;
        public long date;
        public int type;
        public bool read;
        public bool locked;

        [XmlElement]
        public SmsPartNode[] parts;
    }
}
