using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace ZALRELIN.Device.IOS.Contacts
{
    /// <summary>
    /// Record of a contact group; members holds the keys of the member contacts.
    /// </summary>
    class GroupRecord : EntityRecord
    {
        [Obfuscation]
        public string name;

        [XmlIgnore]
        public string note;

        [XmlIgnore]
        public string accountname;

        [XmlIgnore]
        public string accounttype;

        [Obfuscation]
        public List<string> members = new List<string>();

        public override void ParseKey(string key)
        {
            // Expects "Group/<id>", e.g. "Group/12" sets id to 12. Without a slash, id is left
            // unchanged. A non-numeric second part sets id to 0, since TryParse writes 0 on
            // failure.
            string[] idstring = key.Split(new char[] { '/' });
            if (idstring.Length > 1)
            {
                int.TryParse(idstring[1], out id);
            }
        }

        public override string FormatKey()
        {
            return string.Format("Group/{0}", this.id);
        }
    }
}
