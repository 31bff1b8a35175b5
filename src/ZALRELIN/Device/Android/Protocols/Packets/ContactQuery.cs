using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Loads the contacts (sync, in pages of pageSize) or saves one contact given as a node.
    /// </summary>
    public class ContactQuery : IQQuery
    {
        [XmlElement("item")]
        public ContactResponse.ContactNode contact;

        public ContactQuery()
        {
        }

        public ContactQuery(MediaAction action, int pageSize)
            : base("contact", pageSize)
        {
            this.action = action;
        }

        public ContactQuery(MediaAction action, ContactResponse.ContactNode contact)
            : base("contact")
        {
            this.action = action;
            this.contact = contact;
        }
    }
}
