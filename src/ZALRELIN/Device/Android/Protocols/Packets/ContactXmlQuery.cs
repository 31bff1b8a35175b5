using System.Xml;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Saves one contact (add or update), written by the contact itself: for an update only what
    /// changed, with the sub-records that were added, changed or removed.
    /// </summary>
    internal class ContactXmlQuery : IQQuery
    {
        private readonly Contact contact;

        public ContactXmlQuery(MediaAction action, Contact contact)
            : base("contact")
        {
            this.action = action;
            this.contact = contact;
        }

        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement query = doc.CreateElement("query");
            query.SetAttribute("ns", ns);
            query.SetAttribute("action", action.ToString());
            contact.Serialize(query);
            return query;
        }
    }
}
