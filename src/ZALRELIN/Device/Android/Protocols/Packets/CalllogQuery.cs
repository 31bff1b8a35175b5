using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one call log entry: add, update or remove (by id).
    /// </summary>
    public class CalllogQuery : IQQuery
    {
        [XmlElement("item")]
        public CallLogNode calllog;

        public CalllogQuery()
        {
        }

        public CalllogQuery(MediaAction action, CallLogNode calllog)
            : base("calllog")
        {
            this.action = action;
            this.calllog = calllog;
        }
    }
}
