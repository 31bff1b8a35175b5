using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves threads and messages in one request (batch); each node goes as a thread or sms
    /// element, as its type says.
    /// </summary>
    public class SmsBatchUpdateQuery : IQQuery
    {
        [XmlElement("thread", typeof(SmsThreadNode))]
        [XmlElement("sms", typeof(SmsNode))]
        public DataSubNode[] nodes;

        public SmsBatchUpdateQuery()
        {
        }

        public SmsBatchUpdateQuery(MediaAction action, DataSubNode[] nodes)
            : base("sms")
        {
            this.action = action;
            this.nodes = nodes;
        }
    }
}
