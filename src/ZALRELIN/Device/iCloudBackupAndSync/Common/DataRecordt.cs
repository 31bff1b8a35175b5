/*
 * Defines contact-data records (groups, contacts and their per-field properties), each with an
 * integer id and a string key that can be converted into each other. EntityRecord gives every
 * record a random id and a braced GUID key when it is constructed. Assigning Key stores the string
 * and then hands it to the subclass ParseKey, which reads the id, and for properties also the type
 * and owner, back out of it. FormatKey builds a key from those fields whenever no string is
 * stored. Fields marked XmlIgnore stay out of XML serialization, and the XmlElement names set the
 * element names of the rest.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml;

namespace ZALRELIN.Device.iCloudBackupAndSync.Common
{
    /// <summary>
    /// Subclasses define the key layout by pairing ParseKey with FormatKey, and the two round-trip:
    /// FormatKey on id 42 followed by ParseKey of that result gives id 42 again.
    /// </summary>
    abstract class EntityRecord : DataRecord, IEntityRecord
    {
        /// <summary>
        /// Protected so that a subclass's ParseKey can write it directly through int.TryParse out
        /// arguments.
        /// </summary>
        [XmlIgnore]
        protected int id;

        [XmlIgnore]
        private string key;

        public EntityRecord()
        {
            // Seeding from a fresh GUID hash gives each instance its own seed; Next then returns a
            // non-negative int below int.MaxValue.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            this.id = random.Next();

            // Format "B" gives 32 hex digits in hyphenated groups wrapped in braces. Because key
            // starts out non-empty, Key returns this GUID rather than FormatKey until a null or
            // empty string is assigned.
            this.key = Guid.NewGuid().ToString("B");
        }

        [XmlIgnore]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [XmlIgnore]
        public string Key
        {
            get
            {
                if (!string.IsNullOrEmpty(this.key))
                {
                    return this.key;
                }

                // Reached only when key is null or empty; the result is built from the current
                // fields and is not stored, so later id changes show up on the next read.
                return this.FormatKey();
            }
            set
            {
                // The string is stored before parsing, so Key afterwards returns exactly the
                // assigned text even when ParseKey cannot read it; ParseKey then updates id and
                // any subclass fields.
                this.key = value;
                this.ParseKey(value);
            }
        }

        public abstract void ParseKey(string key);

        public abstract string FormatKey();
    }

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
            // Takes the second '/' segment as the id, e.g. "Group/42" gives 42. With no '/' the id
            // is left unchanged, and a non-numeric segment sets id to 0 because TryParse writes 0
            // on failure.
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

    class ContactBaseRecord : EntityRecord
    {
        [Obfuscation]
        [XmlElement("first name")]
        public string firstname;

        [Obfuscation]
        [XmlElement("middle name")]
        public string middlename;

        [Obfuscation]
        [XmlElement("last name")]
        public string lastname;

        [Obfuscation]
        public string nickname;

        [Obfuscation]
        [XmlElement("title")]
        public string prefix;

        [Obfuscation]
        public string suffix;

        [Obfuscation]
        [XmlElement("job title")]
        public string jobtitle;

        [Obfuscation]
        [XmlElement("company name")]
        public string companyname;

        [Obfuscation]
        public string department;

        [Obfuscation]
        [XmlElement("last name yomi")]
        public string lastnameyomi;

        [Obfuscation]
        [XmlElement("first name yomi")]
        public string firstnameyomi;

        [Obfuscation]
        [XmlElement("middle name yomi")]
        public string middlenameyomi;

        [Obfuscation]
        public string notes;

        [Obfuscation]
        [DefaultValue(typeof(DateTime), "")]
        public DateTime birthday;

        [Obfuscation]
        [XmlElement("display as company")]
        public string displayascompany;

        [Obfuscation]
        public byte[] image;

        public override void ParseKey(string key)
        {
            // The whole key is the id: "17" gives 17, while anything int.TryParse rejects, such as
            // "Group/17", sets id to 0.
            int.TryParse(key, out this.id);
        }

        public override string FormatKey()
        {
            return string.Format("{0}", this.id);
        }
    }

    class ContactRecord : ContactBaseRecord
    {
        [XmlIgnore]
        public string fullname;

        [XmlIgnore]
        public string formalname;

        [XmlIgnore]
        public string accountname;

        [XmlIgnore]
        public int nameid;

        [XmlIgnore]
        public string picture;

        [XmlIgnore]
        public string ringtone;

        [XmlIgnore]
        public DateTime createTime;

        [XmlIgnore]
        public DateTime modifyTime;

        [XmlIgnore]
        public bool favorited;

        public string FullName
        {
            get
            {
                // Reading always goes through ContactName.GetFullName with the stored fullname and
                // the name parts; the setter only stores the raw value.
                return ContactName.GetFullName(this.fullname, this.firstname, this.middlename, this.lastname, this.prefix, this.suffix);
            }
            set
            {
                this.fullname = value;
            }
        }
        public class PropertyRecord : EntityRecord
        {
            [XmlIgnore]
            public string ownerId;

            [XmlIgnore]
            public int typeId;

            [Obfuscation]
            public string[] contact;

            public override void ParseKey(string key)
            {
                string[] idstring = key.Split(new char[] { '/' });
                // Only a key with exactly three segments is parsed, e.g. "3/17/42" gives typeId 3,
                // ownerId "17" and id 42; any other shape leaves all three fields unchanged.
                // ownerId stays text and is not checked to be numeric.
                if (idstring.Length == 3)
                {
                    int.TryParse(idstring[0], out typeId);
                    ownerId = idstring[1];
                    int.TryParse(idstring[2], out id);
                }
            }

            public override string FormatKey()
            {
                return string.Format("{0}/{1}/{2}", this.typeId, this.ownerId, this.id);
            }
        }

        public class GroupPropertyRecord : PropertyRecord
        {
            [XmlIgnore]
            public int GroupId;
        }

        public class StringPropertyRecord : PropertyRecord
        {
            [Obfuscation]
            public string value;
        }

        public class NamedPropertyRecord : PropertyRecord
        {
            [Obfuscation]
            public string type;
            [Obfuscation]
            public string label;
            [XmlIgnore]
            public string name;
        }

        public class NormalPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation]
            public string value;
            [XmlIgnore]
            public int primary;
        }

        public class IMAddressPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation]
            public string user;
            [Obfuscation]
            public string service;
            [XmlIgnore]
            public int primary;
        }

        public class DatePropertyRecord : NamedPropertyRecord
        {
            [Obfuscation]
            [DefaultValue(typeof(DateTime), "")]
            public DateTime value;
        }

        public class AddressPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation]
            public string address;
            [Obfuscation]
            public string country;
            [Obfuscation]
            public string state;
            [Obfuscation]
            public string city;
            [Obfuscation]
            public string sublocality;
            [Obfuscation]
            public string street;
            [Obfuscation]
            [XmlElement("postal code")]
            public string postcode;
            [XmlIgnore]
            public string pobox;
            [XmlIgnore]
            public string extendedData;
            [XmlElement("country code")]
            public string countrycode;
        }

        public class OrganizationPropertyRecord : NamedPropertyRecord
        {
            [XmlIgnore]
            public string company;
            [XmlIgnore]
            public string department;
            [XmlIgnore]
            public string job;
            [XmlIgnore]
            public string title;
            [XmlIgnore]
            public string symbol;
            [XmlIgnore]
            public string pronunciation;
            [XmlIgnore]
            public string officelocation;

            /// <summary>
            /// Runs after the EntityRecord constructor, so this draws a second random id that
            /// replaces the one already assigned there.
            /// </summary>
            public OrganizationPropertyRecord()
            {
                this.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            }
        }
    }

}
