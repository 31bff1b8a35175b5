using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one contact group: add, update or remove (by id).
    /// </summary>
    public class ContactGroupQuery : IQQuery
    {
        [XmlElement("item")]
        public ContactGroupResponse.GroupNode group;

        public ContactGroupQuery()
        {
        }

        public ContactGroupQuery(MediaAction action, ContactGroupResponse.GroupNode group)
            : base("group")
        {
            this.action = action;
            this.group = group;
        }
    }
}
