using System;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A contact of the iCloud data, over the phone's contact record. Each kind of value (numbers,
    /// e-mails, addresses...) is a list of properties with their own records, keyed
    /// "kind/contact/identifier" as the phone keys them.
    /// </summary>
    internal class Contact : DataItem<ContactRecord>, IContact
    {
        private readonly ContactManager owner;
        private readonly GroupPropertyList groups;
        private readonly NormalPropertyList numbers = new NormalPropertyList();
        private readonly NormalPropertyList emails = new NormalPropertyList();
        private readonly NormalPropertyList websites = new NormalPropertyList();
        private readonly NormalPropertyList sips = new NormalPropertyList();
        private readonly NormalPropertyList related = new NormalPropertyList();
        private readonly IMPropertyList ims = new IMPropertyList();
        private readonly IMPropertyList socials = new IMPropertyList();
        private readonly AddressPropertyList addresses = new AddressPropertyList();
        private readonly OrganizationPropertyList organizations = new OrganizationPropertyList();
        private readonly StringPropertyList nicknames = new StringPropertyList();
        private readonly StringPropertyList notes = new StringPropertyList();
        private readonly DatePropertyList dates = new DatePropertyList();

        public Contact(ContactManager owner)
        {
            this.owner = owner;
            this.groups = new GroupPropertyList(this);
        }

        public int Id { get => Record.Id; set => Record.Id = value; }
        public int AccountId { get; set; }
        public string ExternalUUID { get; set; }
        public string AccountName { get => Record.accountname; set => Record.accountname = value; }
        public string AccountType { get; set; }
        public string GivenName { get => Record.firstname; set => Record.firstname = value; }
        public string MiddleName { get => Record.middlename; set => Record.middlename = value; }
        public string FamilyName { get => Record.lastname; set => Record.lastname = value; }
        public string FullName { get => Record.FullName; set => Record.FullName = value; }
        public string FormalName { get => Record.formalname; set => Record.formalname = value; }
        public byte[] PictureData { get => Record.image; set => Record.image = value; }
        public string Picture { get => Record.picture; set => Record.picture = value; }
        public string RingTone { get => Record.ringtone; set => Record.ringtone = value; }
        public DateTime CreateTime { get => Record.createTime; set => Record.createTime = value; }
        public DateTime ModifiedTime { get => Record.modifyTime; set => Record.modifyTime = value; }
        public string Prefix { get => Record.prefix; set => Record.prefix = value; }
        public string Suffix { get => Record.suffix; set => Record.suffix = value; }
        public string GivenPronunciation { get => Record.firstnameyomi; set => Record.firstnameyomi = value; }
        public string FamilyPronunciation { get => Record.lastnameyomi; set => Record.lastnameyomi = value; }
        public string MiddlePronunciation { get => Record.middlenameyomi; set => Record.middlenameyomi = value; }
        public bool Favorited { get => Record.favorited; set => Record.favorited = value; }

        public GroupPropertyList Groups => groups;
        public NormalPropertyList PhoneNumbers => numbers;
        public NormalPropertyList Emails => emails;
        public NormalPropertyList Websites => websites;
        public NormalPropertyList Sips => sips;
        public NormalPropertyList RelatedContacts => related;
        public IMPropertyList IMAddresses => ims;
        public IMPropertyList SocialMedias => socials;
        public AddressPropertyList Addresses => addresses;
        public OrganizationPropertyList Organizations => organizations;
        public StringPropertyList NickNames => nicknames;
        public StringPropertyList Notes => notes;
        public DatePropertyList Dates => dates;

        IContactGroupPropertyList IContact.Groups => groups;
        IContactNormalPropertyList IContact.PhoneNumbers => numbers;
        IContactNormalPropertyList IContact.Emails => emails;
        IContactNormalPropertyList IContact.Websites => websites;
        IContactNormalPropertyList IContact.Sips => sips;
        IContactIMPropertyList IContact.IMAddresses => ims;
        IContactAddressPropertyList IContact.Addresses => addresses;
        IContactOrganizationPropertyList IContact.Organizations => organizations;
        IContactStringPropertyList IContact.NickNames => nicknames;
        IContactStringPropertyList IContact.Notes => notes;
        IContactDatePropertyList IContact.Dates => dates;

        /// <summary>
        /// Gives the contact the groups that list its key among their members and it is not in
        /// yet; the memberships added are accepted as they stand.
        /// </summary>
        public void AddSyncGroup()
        {
            foreach (ContactGroup group in owner.Groups)
            {
                if (group.Record.members.Contains(Record.Key) && !groups.Contains(group.Id))
                {
                    groups.Add(group.Id);
                }
            }
            groups.AcceptChanges();
        }

        /// <summary>
        /// Contacts are written back by their manager, not one by one.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, TI, new()
            where TI : class, IContactProperty
        {
            public TI Add()
            {
                T item = new T();
                Add(item);
                return item;
            }

            /// <summary>
            /// null when no property has the id.
            /// </summary>
            public TI Find(int id)
            {
                foreach (T item in this)
                {
                    if (((IIntIdKeyDataItem)item).Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, TI, new()
            where TI : class, INamedProperty
        {
            public TI Add(string name)
            {
                TI item = Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// A label id is kept as its decimal text.
            /// </summary>
            public TI Add(int labelId)
            {
                return Add(labelId.ToString());
            }
        }

        internal class NormalPropertyList : NamedPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList
        {
            public IContactNormalProperty Add(string name, string value)
            {
                IContactNormalProperty item = Add(name);
                item.Value = value;
                return item;
            }

            public IContactNormalProperty Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        internal class IMPropertyList : NamedPropertyList<IMAddressProperty, IContactIMProperty>, IContactIMPropertyList
        {
            public IContactIMProperty Add(string name, string value)
            {
                IContactIMProperty item = Add(name);
                item.Value = value;
                return item;
            }

            public IContactIMProperty Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
        {
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
        {
            public IOrganizationProperty Add(string name, string company, string title)
            {
                OrganizationProperty item = new OrganizationProperty(name, company, title);
                Add(item);
                return item;
            }

            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList
        {
            public IContactDateProperty Add(string name, DateTime time)
            {
                DateProperty item = new DateProperty(name, time);
                Add(item);
                return item;
            }

            public IContactDateProperty Add(int labelId, DateTime time)
            {
                return Add(labelId.ToString(), time);
            }
        }

        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList
        {
            public IContactStringProperty Add(string value)
            {
                StringProperty item = new StringProperty();
                item.Value = value;
                Add(item);
                return item;
            }
        }

        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList
        {
            private readonly Contact contact;

            public GroupPropertyList(Contact contact)
            {
                this.contact = contact;
            }

            public IContactGroupProperty Add(int groupid)
            {
                GroupProperty item = new GroupProperty(contact);
                item.GroupId = groupid;
                Add(item);
                return item;
            }

            public bool Contains(int groupid)
            {
                foreach (GroupProperty item in this)
                {
                    if (item.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A property with a label (Name): a label id as text, or a custom label.
        /// </summary>
        internal abstract class NamedProperty<R> : DataItem<R>, INamedProperty where R : ContactRecord.NamedPropertyRecord, new()
        {
            public int Id { get => Record.Id; set => Record.Id = value; }
            public string Name { get => Record.name; set => Record.name = value; }

            public object Clone()
            {
                NamedProperty<R> copy = (NamedProperty<R>)MemberwiseClone();
                copy.Record = (R)Record.Clone();
                return copy;
            }
        }

        internal class NormalProperty : NamedProperty<ContactRecord.NormalPropertyRecord>, IContactNormalProperty
        {
            public NormalProperty()
            {
            }

            public NormalProperty(string name, string value)
            {
                Record.name = name;
                Record.value = value;
            }

            public string Value { get => Record.value; set => Record.value = value; }
            public int Primary { get => Record.primary; set => Record.primary = value; }
        }

        /// <summary>
        /// An IM or social account: Value is the user name (or the profile address), the service
        /// names the network.
        /// </summary>
        internal class IMAddressProperty : NamedProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty
        {
            public IMAddressProperty()
            {
            }

            public IMAddressProperty(string name, string value)
            {
                Record.name = name;
                Record.user = value;
            }

            public string Value { get => Record.user; set => Record.user = value; }
            public string ServiceProvider { get => Record.service; set => Record.service = value; }
            public int Primary { get => Record.primary; set => Record.primary = value; }
        }

        internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty
        {
            public AddressProperty()
            {
            }

            public AddressProperty(string name)
            {
                Record.name = name;
            }

            public string Country { get => Record.country; set => Record.country = value; }
            public string Province { get => Record.state; set => Record.state = value; }
            public string City { get => Record.city; set => Record.city = value; }
            public string SubLocality { get => Record.sublocality; set => Record.sublocality = value; }
            public string Street { get => Record.street; set => Record.street = value; }
            public string Address { get => Record.address; set => Record.address = value; }
            public string PostalCode { get => Record.postcode; set => Record.postcode = value; }
            public string POBox { get => Record.pobox; set => Record.pobox = value; }
            public string CountryCode { get => Record.countrycode; set => Record.countrycode = value; }
            public string ExtendedData { get => Record.extendedData; set => Record.extendedData = value; }
        }

        internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty
        {
            public OrganizationProperty()
            {
            }

            public OrganizationProperty(string name, string company, string title)
            {
                Record.name = name;
                Record.company = company;
                Record.title = title;
            }

            public string Company { get => Record.company; set => Record.company = value; }
            public string Department { get => Record.department; set => Record.department = value; }
            public string Job { get => Record.job; set => Record.job = value; }
            public string Title { get => Record.title; set => Record.title = value; }
            public string Symbol { get => Record.symbol; set => Record.symbol = value; }
            public string CompanyPronunciation { get => Record.pronunciation; set => Record.pronunciation = value; }
            public string OfficeLocation { get => Record.officelocation; set => Record.officelocation = value; }
        }

        internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty
        {
            public DateProperty()
            {
            }

            public DateProperty(string name, DateTime value)
            {
                Record.name = name;
                Record.value = value;
            }

            public DateTime Value { get => Record.value; set => Record.value = value; }
        }

        internal class StringProperty : DataItem<ContactRecord.StringPropertyRecord>, IContactStringProperty
        {
            public int Id { get => Record.Id; set => Record.Id = value; }
            public string Value { get => Record.value; set => Record.value = value; }

            public object Clone()
            {
                StringProperty copy = (StringProperty)MemberwiseClone();
                copy.Record = (ContactRecord.StringPropertyRecord)Record.Clone();
                return copy;
            }
        }

        /// <summary>
        /// The contact's membership of a group; Name is the group's.
        /// </summary>
        internal class GroupProperty : DataItem<ContactRecord.GroupPropertyRecord>, IContactGroupProperty
        {
            private readonly Contact contact;

            public GroupProperty()
            {
            }

            public GroupProperty(Contact contact)
            {
                this.contact = contact;
            }

            public int Id { get => Record.Id; set => Record.Id = value; }
            public int GroupId { get => Record.GroupId; set => Record.GroupId = value; }

            /// <summary>
            /// Empty when the group is not (or no longer) in the manager.
            /// </summary>
            public string Name
            {
                get
                {
                    ContactGroup group = contact != null ? contact.owner.Groups.Find(GroupId) : null;
                    return group != null ? group.Name : string.Empty;
                }
            }

            public object Clone()
            {
                GroupProperty copy = (GroupProperty)MemberwiseClone();
                copy.Record = (ContactRecord.GroupPropertyRecord)Record.Clone();
                return copy;
            }
        }
    }
}
