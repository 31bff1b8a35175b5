using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The phone's contact groups, or the answer to a saved group.
    /// </summary>
    public class ContactGroupResponse : IQResponse
    {
        [XmlElement("item")]
        public GroupNode[] items;

        public class GroupNode
        {
            public int id;
            public int oldid;
            public string name;
            public string note;
            public string accountname;
            public string accounttype;
        }
    }
}
