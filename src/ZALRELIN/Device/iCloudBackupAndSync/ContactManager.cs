using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The contacts, groups, accounts and custom labels of the iCloud data of one device.
    /// </summary>
    internal class ContactManager : IMobileResManager
    {
        private readonly iCloudBackupAndSyncDevice device;
        private readonly ContactList contacts = new ContactList();
        private readonly ContactGroupList groups = new ContactGroupList();
        private readonly ContactAccountList accounts = new ContactAccountList();
        private readonly LabelList labels = new LabelList();

        public ContactManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        public ContactList Contacts
        {
            get { return contacts; }
        }

        public ContactGroupList Groups
        {
            get { return groups; }
        }

        public ContactAccountList Accounts
        {
            get { return accounts; }
        }

        public LabelList Labels
        {
            get { return labels; }
        }

        internal class ContactList : DataItemList<Contact, IContact>
        {
            public SyncState SyncState { get; private set; }

            public void SetSyncState(SyncState state)
            {
                SyncState = state;
            }

            /// <summary>
            /// The contact already listed that stands for the same person: the same external
            /// UUID, or without one on either side the same full name. null when there is none.
            /// </summary>
            public IContact FindSameContact(Contact contact)
            {
                foreach (Contact item in this)
                {
                    bool withUUID = !string.IsNullOrEmpty(item.ExternalUUID) && !string.IsNullOrEmpty(contact.ExternalUUID);
                    if (withUUID ? item.ExternalUUID == contact.ExternalUUID
                        : !string.IsNullOrEmpty(item.FullName) && item.FullName == contact.FullName)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        internal class ContactGroupList : DataItemList<ContactGroup, IContactGroup>
        {
            public SyncState SyncState { get; private set; }

            public void SetSyncState(SyncState state)
            {
                SyncState = state;
            }

            public ContactGroup Find(int id)
            {
                foreach (ContactGroup item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// null for an empty uuid or when no group has it.
            /// </summary>
            public ContactGroup FindByExternalUUID(string uuid)
            {
                foreach (ContactGroup item in this)
                {
                    if (!string.IsNullOrEmpty(uuid) && item.ExternalUUID == uuid)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        internal class ContactAccountList : List<ContactAccount>
        {
            public SyncState SyncState { get; private set; }

            public void SetSyncState(SyncState state)
            {
                SyncState = state;
            }
        }

        /// <summary>
        /// The custom labels met in the contacts, each once.
        /// </summary>
        internal class LabelList : List<string>
        {
            public void CheckAdd(string label)
            {
                if (!Contains(label))
                {
                    Add(label);
                }
            }
        }
    }
}
