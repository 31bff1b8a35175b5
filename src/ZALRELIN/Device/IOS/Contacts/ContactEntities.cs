/*
 * Defines the record types for one contact and for its multi-valued properties, each tied to an
 * entity key string that its ParseKey and FormatKey overrides read and write. The contact's own
 * fields live on ContactBaseRecord, while every property row carries a type id, an owner id and
 * its own id in one slash-separated key. Labelled properties keep a single in-memory name, either
 * a numeric PropertyLabelId or free text. Their OnSerialization and OnDeserialization overrides
 * translate that name to and from the serialized type and label fields, plus service for
 * instant-messaging rows. The translation uses the static tables in PropertyLabelMapping and
 * IMServiceMapping.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Globalization;
using System.Reflection;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.IOS.Contacts
{
    /// <summary>
    /// Holds the serialized contact fields; fields with an XmlElement attribute are written under
    /// the given element name rather than the field name, the others under their own name.
    /// </summary>
    class ContactBaseRecord : EntityRecord
    {
        [Obfuscation(Feature = "renaming"), XmlElement("first name")]
        public string firstname;
        [Obfuscation(Feature = "renaming"), XmlElement("middle name")]
        public string middlename;
        [Obfuscation(Feature = "renaming"), XmlElement("last name")]
        public string lastname;
        [Obfuscation(Feature = "renaming")]
        public string maidenname;
        [Obfuscation(Feature = "renaming")]
        public string nickname;
        [Obfuscation(Feature = "renaming"), XmlElement("title")]
        public string prefix;
        [Obfuscation(Feature = "renaming")]
        public string suffix;
        [Obfuscation(Feature = "renaming"), XmlElement("job title")]
        public string jobtitle;
        [Obfuscation(Feature = "renaming"), XmlElement("company name")]
        public string companyname;
        [Obfuscation(Feature = "renaming")]
        public string department;
        [Obfuscation(Feature = "renaming"), XmlElement("last name yomi")]
        public string lastnameyomi;
        [Obfuscation(Feature = "renaming"), XmlElement("first name yomi")]
        public string firstnameyomi;
        [Obfuscation(Feature = "renaming"), XmlElement("middle name yomi")]
        public string middlenameyomi;
        [Obfuscation(Feature = "renaming")]
        public string notes;
        /// <summary>
        /// DefaultValue converts the empty string to DateTime.MinValue, so XmlSerializer omits a
        /// birthday that was never set instead of writing the minimum date.
        /// </summary>
        [Obfuscation(Feature = "renaming"), DefaultValue(typeof(DateTime), "")]
        public DateTime birthday;
        [Obfuscation(Feature = "renaming"), XmlElement("display as company")]
        public string displayascompany;
        /// <summary>
        /// Photo bytes, which XmlSerializer writes as base64 text.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public byte[] image;

        /// <summary>
        /// The key is the decimal id alone; TryParse writes 0 on failure, so "42" gives id 42 while
        /// "abc" or an empty key gives 0 without throwing.
        /// </summary>
        public override void ParseKey(string key)
        {
            int.TryParse(key, out this.id);
        }

        public override string FormatKey()
        {
            // Formatting with the invariant culture keeps the key text independent of machine
            // number settings and makes it the exact inverse of ParseKey, e.g. id 42 becomes "42".
            return String.Format(NumberFormatInfo.InvariantInfo, "{0}", this.id);
        }

    }



    /// <summary>
    /// Record which represent a contact
    /// </summary>
    class ContactRecord : ContactBaseRecord
    {
        /// <summary>
        /// Every field below is XmlIgnore, so the serializer neither writes nor reads it; these
        /// values exist only on the in-memory record.
        /// </summary>
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public string fullname;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public string formalname;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public string accountname;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public int nameid;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public string picture;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public string ringtone;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public DateTime createTime;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public DateTime modifyTime;
        [Obfuscation(Feature = "renaming"), XmlIgnore]
        public bool favorited;

        public ContactRecord()
            : base()
        {
            base.EntityName = "com.apple.contacts.Contact";
        }

        public string FullName
        {
            get
            {
                // The getter passes the stored fullname together with the separate name parts to
                // ContactName.GetFullName on every read; the setter stores only fullname and
                // leaves firstname, lastname and the other parts unchanged.
                return ContactName.GetFullName(fullname, firstname, middlename, lastname, prefix, suffix, true, NameOrder.FirstNameFirst);
            }
            set
            {
                fullname = value;
            }
        }

        /// <summary>
        /// Item defines record for type property
        /// </summary>
        public class PropertyRecord : EntityRecord
        {
            /// <summary>
            /// ownerId and typeId are not serialized as elements; they travel only inside the key
            /// built by FormatKey.
            /// </summary>
            [XmlIgnore]
            public string ownerId;
            [XmlIgnore]
            public int typeId;
            /// <summary>
            /// Serialized link to the owning contact; named properties set it to a one-element
            /// array holding ownerId during OnSerialization.
            /// </summary>
            [Obfuscation(Feature = "renaming")]
            public string[] contact;

            public override void ParseKey(string key)
            {
                // Keys have the form typeId/ownerId/id, e.g. "3/17/5" gives typeId 3, ownerId "17"
                // and id 5. Any other segment count leaves all three fields as they were, so
                // ownerId must not contain '/' for a key to round-trip, and a non-numeric first or
                // last segment yields 0.
                string[] ownerIds = key.Split(new char[] { '/' });
                if (ownerIds.Length == 3)
                {
                    int.TryParse(ownerIds[0], out this.typeId);
                    this.ownerId = ownerIds[1];
                    int.TryParse(ownerIds[2], out this.id);
                }
            }

            public override string FormatKey()
            {
                // Inverse of ParseKey, formatted with the invariant culture, so typeId 3, ownerId
                // "17" and id 5 give "3/17/5".
                return String.Format(NumberFormatInfo.InvariantInfo, "{0}/{1}/{2}", typeId, ownerId, id);
            }

        }

        public class GroupPropertyRecord : PropertyRecord
        {
            [XmlIgnore]
            public int GroupId;
        }

        public class StringPropertyRecord : PropertyRecord
        {
            [Obfuscation(Feature = "renaming")]
            public string value;
        }

        public class NamedPropertyRecord : PropertyRecord
        {
            [Obfuscation(Feature = "renaming")]
            public string type;
            [Obfuscation(Feature = "renaming")]
            public string label;
            [XmlIgnore]
            public string name;

            /// <summary>
            /// Turns the in-memory name into serialized fields: a preset label goes into type
            /// alone, anything else is written as type "other" plus a label.
            /// </summary>
            public override void OnSerialization(object sender)
            {
                this.contact = new string[] { this.ownerId };
                int id;
                PropertyLabelId labelType;
                // A numeric name is cast straight to the enum with no range check; text is matched
                // case-insensitively against both the preset and the user label strings, so "Home"
                // matches "home".
                if (int.TryParse(name, out id))
                {
                    labelType = (PropertyLabelId)id;
                }
                else
                {
                    labelType = PropertyLabelMapping.GetLabelId(this.name, true);
                }

                if (labelType != PropertyLabelId.Unknown)
                {
                    // Preset example: name "Home" gives type "home" and label null. A recognized
                    // user label is not preset, so it takes the else branch and is written as type
                    // "other" with a label.
                    if (PropertyLabelMapping.IsPreset(labelType))
                    {
                        this.label = null;
                        this.type = PropertyLabelMapping.GetLabelName(labelType);
                    }
                    else
                    {
                        this.type = PropertyLabelMapping.GetLabelName(PropertyLabelId.Other);
                        // The raw name becomes the label unless it merely says "other" or is a
                        // numeric id; then the label holds the device string for
                        // that id.
                        if (!int.TryParse(this.name, out id) && !string.Equals(this.type, this.name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            this.label = this.name;
                        }
                        else
                        {
                            this.label = PropertyLabelMapping.GetLabelName(labelType);
                        }
                    }
                }
                else
                {
                    // Unrecognized text such as "Cabin" is written as type "other" with label
                    // "Cabin". A null name also lands here and leaves label null, since it neither
                    // matches "other" nor has text to copy.
                    this.type = PropertyLabelMapping.GetLabelName(PropertyLabelId.Other);
                    if (!string.Equals(this.type, this.name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.label = this.name;
                    }
                    else
                    {
                        this.label = null;
                    }
                }
            }

            /// <summary>
            /// Rebuilds name from the serialized type and label; when type is null or empty nothing
            /// runs and name keeps whatever value it had.
            /// </summary>
            public override void OnDeserialization(object sender)
            {
                if (!string.IsNullOrEmpty(this.type))
                {
                    try
                    {
                        // These lookups are case-sensitive, so type "Home" does not match the
                        // preset "home". Only an Other type with a label tries the label, which is
                        // how user labels written as type "other" are recognized again.
                        PropertyLabelId typeId = PropertyLabelMapping.GetLabelId(this.type);
                        if (typeId == PropertyLabelId.Other && !string.IsNullOrEmpty(this.label))
                        {
                            // OK, maybe this item is a user defined one.
                            typeId = PropertyLabelMapping.GetLabelId(this.label);
                        }

                        // Every recognized id, including Other with no label, becomes its numeric
                        // value as a string, e.g. type "home" yields the Home value in digits.
                        // Only a label that matches nothing survives as text, so type "other" with
                        // label "Cabin" sets name to "Cabin".
                        if (typeId == PropertyLabelId.Other && string.IsNullOrEmpty(this.label))
                        {
                            this.name = ((int)typeId).ToString();
                        }
                        else if (typeId != PropertyLabelId.Unknown)
                        {
                            this.name = ((int)typeId).ToString();
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(this.label))
                            {
                                // With no label to keep, name becomes the numeric value of
                                // Unknown.
                                this.name = ((int)typeId).ToString();
                            }
                            else
                            {
                                this.name = this.label;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any exception during the lookups falls back to the raw label, which may
                        // itself be null.
                        this.name = this.label;
                    }
                }
            }
        }

        /// <summary>
        /// Item defines record for type property
        /// </summary>
        public class NormalPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation(Feature = "renaming")]
            public string value;
            /// <summary>
            /// Not serialized; kept only on the in-memory record.
            /// </summary>
            [XmlIgnore]
            public int primary;
        }

        /// <summary>
        /// Instant-messaging address whose service field names the messaging network; the overrides
        /// translate name to and from type, label and service through IMServiceMapping rather than
        /// PropertyLabelMapping.
        /// </summary>
        public class IMAddressPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation(Feature = "renaming")]
            public string user;
            [Obfuscation(Feature = "renaming")]
            public string service;
            [XmlIgnore]
            public int primary;

            public override void OnSerialization(object sender)
            {
                this.contact = new string[] { this.ownerId };
                int id;
                PropertyLabelId labelType;
                // Text names are matched case-sensitively against IMServiceMapping's display
                // strings. If that fails, the service value is tried against the same
                // display-string table, not the lowercase network keys.
                if (int.TryParse(name, out id))
                {
                    labelType = (PropertyLabelId)id;
                }
                else
                {
                    labelType = IMServiceMapping.GetLabelId(this.name);
                }
                if (labelType == PropertyLabelId.Unknown)
                {
                    labelType = IMServiceMapping.GetLabelId(this.service);
                }

                if (labelType != PropertyLabelId.Unknown)
                {
                    // Other, Home and Work are plain categories with no network, so service and
                    // label are cleared and type holds "other", "home" or "work".
                    if (labelType == PropertyLabelId.Other ||
                        labelType == PropertyLabelId.Home ||
                        labelType == PropertyLabelId.Work)
                    {
                        this.type = PropertyLabelMapping.GetLabelName(labelType);
                        this.service = null;
                        this.label = null;
                    }
                    else
                    {
                        if (labelType == PropertyLabelId.AssistantPhone)
                        {
                            // AssistantPhone is written as type "other" with its user label string
                            // as the label and service left as it was.
                            this.label = PropertyLabelMapping.GetLabelName(labelType);
                            this.type = PropertyLabelMapping.GetLabelName(PropertyLabelId.Other);
                        }
                        else
                        {
                            // An existing type is kept and only an empty one defaults to "other".
                            // service gets the lowercase key of one of the ten networks, or null
                            // for any other id such as a relation label. A numeric name is
                            // replaced by the display string, while a text name is kept as typed.
                            if (string.IsNullOrEmpty(this.type))
                            {
                                this.type = IMServiceMapping.GetLabelName(PropertyLabelId.Other);
                            }
                            this.service = IMServiceMapping.GetIMService(labelType);
                            this.label = int.TryParse(this.name, out id) ? IMServiceMapping.GetLabelName(labelType) : this.name;
                        }
                    }
                }
                else
                {
                    // An unrecognized name becomes the label and, when service is empty, also the
                    // service; e.g. name "Chat" with no service gives label "Chat", service "Chat"
                    // and type "other".
                    label = name;
                    if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(service))
                    {
                        service = name;
                    }
                    this.type = PropertyLabelMapping.GetLabelName(PropertyLabelId.Other);
                }
            }

            /// <summary>
            /// Runs only when type is non-empty. Service takes priority over label, and label over
            /// type. Service is lowercased and matched against the network keys, label is matched
            /// case-sensitively against the display strings, and type is consulted only when both
            /// are empty.
            /// </summary>
            public override void OnDeserialization(object sender)
            {
                if (!string.IsNullOrEmpty(this.type))
                {
                    try
                    {
                        PropertyLabelId typeId = PropertyLabelId.Other;
                        if (!string.IsNullOrEmpty(this.service))
                        {
                            typeId = IMServiceMapping.GetLabelType(this.service);
                        }
                        else if (!string.IsNullOrEmpty(this.label))
                        {
                            typeId = IMServiceMapping.GetLabelId(this.label);
                            if (typeId != PropertyLabelId.Unknown)
                            {
                                // A recognized label also restores service, which stays null for
                                // ids that are not one of the networks.
                                this.service = IMServiceMapping.GetIMService(typeId);
                            }
                        }
                        else
                        {
                            typeId = IMServiceMapping.GetLabelId(this.type);
                        }

                        // A recognized network or category id becomes digits. Other or Unknown
                        // keeps a non-empty label as text in both name and service, e.g. service
                        // "chat" with label "Chat" matches no network and ends as name "Chat" and
                        // service "Chat".
                        if (typeId != PropertyLabelId.Other && typeId != PropertyLabelId.Unknown)
                        {
                            this.name = ((int)typeId).ToString();
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(this.label))
                            {
                                this.name = ((int)typeId).ToString();
                            }
                            else
                            {
                                this.service = this.label;
                                this.name = this.label;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any exception falls back to the raw label as the name.
                        this.name = this.label;
                    }
                }
            }
        }

        public class DatePropertyRecord : NamedPropertyRecord
        {
            /// <summary>
            /// As with birthday, an unset value equals the default and is omitted by XmlSerializer.
            /// </summary>
            [Obfuscation(Feature = "renaming"), DefaultValue(typeof(DateTime), "")]
            public DateTime value;

        }

        public class AddressPropertyRecord : NamedPropertyRecord
        {
            [Obfuscation(Feature = "renaming")]
            public string address;
            [Obfuscation(Feature = "renaming")]
            public string country;
            [Obfuscation(Feature = "renaming"), XmlElement("country code")]
            public string countrycode;
            [Obfuscation(Feature = "renaming")]
            public string state;
            [Obfuscation(Feature = "renaming")]
            public string city;
            [Obfuscation(Feature = "renaming")]
            public string sublocality;
            [Obfuscation(Feature = "renaming")]
            public string street;
            [Obfuscation(Feature = "renaming"), XmlElement("postal code")]
            public string postcode;
            /// <summary>
            /// pobox and extendedData are kept in memory only and never written.
            /// </summary>
            [XmlIgnore]
            public string pobox;
            [XmlIgnore]
            public string extendedData;
        }

        public class OrganizationPropertyRecord : NamedPropertyRecord
        {
            /// <summary>
            /// Every field here is XmlIgnore, so only the inherited contact, type and label fields
            /// reach the serialized form.
            /// </summary>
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

            public OrganizationPropertyRecord()
            {
                // Each instance seeds its own Random from a fresh Guid hash, so records built in
                // the same clock tick still get independent seeds. Next() returns a value from 0
                // to Int32.MaxValue - 1, and collisions are not checked.
                this.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            }
        }

    }

}
