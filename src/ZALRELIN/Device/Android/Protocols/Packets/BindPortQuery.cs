using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Opens (add) or closes (remove) a file channel of the phone on a port: kind is file or mms,
    /// stream whether the channel works in stream mode.
    /// </summary>
    public class BindPortQuery : IQQuery
    {
        [XmlAttribute]
        public string kind;

        [XmlAttribute]
        public int port;

        [XmlAttribute]
        public bool stream;

        public BindPortQuery()
        {
        }

        public BindPortQuery(MediaAction action, string kind, int port, bool stream)
            : base("bindport")
        {
            this.action = action;
            this.kind = kind;
            this.port = port;
            this.stream = stream;
        }
    }
}
