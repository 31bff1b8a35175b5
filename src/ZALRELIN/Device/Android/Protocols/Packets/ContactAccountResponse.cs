using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The accounts contacts can be stored in on the phone.
    /// </summary>
    public class ContactAccountResponse : IQResponse
    {
        [XmlElement("item")]
        public AccountNode[] items;

        public class AccountNode
        {
            public string name;
            public string type;
        }
    }
}
