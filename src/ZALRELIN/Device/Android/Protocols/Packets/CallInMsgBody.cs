using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The body of a calllog message: a call came in, was hung up or answered; item holds the
    /// number and the contact's name.
    /// </summary>
    public class CallInMsgBody
    {
        [XmlAttribute]
        public string ns;

        [XmlAttribute]
        public CallAction action;

        public CallLogNode item;
    }
}
