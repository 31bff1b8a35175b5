using System.Collections.Generic;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A contact group of the iCloud data; its record lists the keys of its members.
    /// </summary>
    internal class ContactGroup : DataItem<GroupRecord>, IContactGroup
    {
        private readonly ContactManager owner;

        public ContactGroup(ContactManager owner, string name)
        {
            this.owner = owner;
            Record.name = name;
        }

        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public string Note
        {
            get { return Record.note; }
            set { Record.note = value; }
        }

        public string AccountName
        {
            get { return Record.accountname; }
            set { Record.accountname = value; }
        }

        public string AccountType
        {
            get { return Record.accounttype; }
            set { Record.accounttype = value; }
        }

        public int AccountId { get; set; }

        public string ExternalUUID { get; set; }

        public int MemberCount { get; set; }

        /// <summary>
        /// The contacts of the manager whose key the group lists.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                List<IContact> members = new List<IContact>();
                foreach (Contact contact in owner.Contacts)
                {
                    if (Record.members.Contains(contact.Record.Key))
                    {
                        members.Add(contact);
                    }
                }
                return members.ToArray();
            }
        }

        /// <summary>
        /// Groups are written back by their manager, not one by one.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
