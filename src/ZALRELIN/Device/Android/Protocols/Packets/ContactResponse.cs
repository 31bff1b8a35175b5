using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Contacts as the phone sends them: a loaded page, or the answer to an add or update, which
    /// carries the phone's ids with the desktop's ids as oldid, for the contact and for each of its
    /// new sub-records.
    /// </summary>
    public class ContactResponse : IQResponse
    {
        [XmlElement("item")]
        public ContactNode[] items;

        public class ContactNode
        {
            public int id;
            public int oldid;
            public string sourceid;
            public int nameid;
            public int contactid;
            public string accountname;
            public string accounttype;
            public int version;
            public string name;
            public string givenname;
            public string middlename;
            public string familyname;
            public string prefix;
            public string suffix;
            public string phoneticgiven;
            public string phoneticmiddle;
            public string phoneticfamily;
            public string ringtone;
            public string icon;
            public string icondata;
            public int dirty;
            public int stared;

            [XmlElement]
            public GroupItem[] groups;
            [XmlElement]
            public TextItem[] numbers;
            [XmlElement]
            public TextItem[] emails;
            [XmlElement]
            public TextItem[] ims;
            [XmlElement]
            public TextItem[] sip;
            [XmlElement]
            public TextItem[] dates;
            [XmlElement]
            public AddressItem[] addresses;
            [XmlElement]
            public OrganizationItem[] organizations;
            [XmlElement]
            public NamelessItem[] websites;
            [XmlElement]
            public NamelessItem[] nicknames;
            [XmlElement]
            public NamelessItem[] notes;
        }

        /// <summary>
        /// The contact's membership of a group.
        /// </summary>
        public class GroupItem : DataSubNode
        {
            public int groupid;
        }

        /// <summary>
        /// A labelled value (phone number, email, IM address, date…); name is the label.
        /// </summary>
        public class TextItem : DataSubNode
        {
            public string name;
            public string value;
            public int primary;
        }

        /// <summary>
        /// A value without a label (website, nickname, note).
        /// </summary>
        public class NamelessItem : DataSubNode
        {
            public string value;
        }

        public class AddressItem : DataSubNode
        {
            public string name;
            public string address;
            public string country;
            public string province;
            public string city;
            public string street;
            public string postcode;
            public string pobox;
            public string neighborhood;
        }

        public class OrganizationItem : DataSubNode
        {
            public string name;
            public string company;
            public string department;
            public string jobdescription;
            public string title;
            public string symbol;
            public string phoneticname;
            public string officelocation;
        }
    }
}
