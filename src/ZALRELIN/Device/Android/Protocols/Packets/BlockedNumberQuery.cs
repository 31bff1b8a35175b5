using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one blocked number: add, update or remove (by id).
    /// </summary>
    public class BlockedNumberQuery : IQQuery
    {
        [XmlElement("item")]
        public BlockedNumberItem item;

        public BlockedNumberQuery()
        {
        }

        public BlockedNumberQuery(MediaAction action, BlockedNumberItem item)
            : base("blockednumber")
        {
            this.action = action;
            this.item = item;
        }
    }
}
