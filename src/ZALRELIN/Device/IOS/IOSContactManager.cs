using System;
using System.Collections.Generic;
using ZALRELIN.Device.iCloudBackupAndSync;
using ZALRELIN.Device.iCloudBackupAndSync.Contacts;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's contacts, groups and accounts, read from AddressBook.sqlitedb of its backup.
    /// The phone is only read: adding or saving is not supported.
    /// </summary>
    internal class IOSContactManager : IContactManager, IMobileResLoadWay
    {
        private readonly IOSDevice device;
        private readonly ContactList contacts;
        private readonly ContactGroupList groups = new ContactGroupList();
        private readonly ContactAccountList accounts = new ContactAccountList();
        private readonly ZALRELIN.Device.Android.ContactManager.LabelList labels = new ZALRELIN.Device.Android.ContactManager.LabelList();
        private SyncState syncState = SyncState.Initial;

        public IOSContactManager(IOSDevice device)
        {
            this.device = device;
            this.contacts = new ContactList(this);
            this.accounts.Owner = this;
            // A label the address book names by its id ("3"), for each kind of property; other
            // labels are the text itself.
            foreach (PropertyLabelType type in Enum.GetValues(typeof(PropertyLabelType)))
            {
                foreach (PropertyLabelId id in Enum.GetValues(typeof(PropertyLabelId)))
                {
                    string name = PropertyLabelMapping.GetLabelName(id);
                    this.labels.Add((int)id, name, name, type, PropertyLabelMapping.IsPreset(id) ? PropertyLabelKind.Standard : PropertyLabelKind.User);
                }
            }
        }

        public IContactList Contacts { get { return this.contacts; } }
        public IContactGroupList Groups { get { return this.groups; } }
        public IContactAccountList Accounts { get { return this.accounts; } }
        public IContactPropertyLabelList Labels { get { return this.labels; } }
        public ContactCapacitabilities Capacitabibities { get { return ContactCapacitabilities.Groups; } }
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
        public SyncState SyncState { get { return this.syncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }
        public MobileResLoadWays LoadWays { get { return MobileResLoadWays.Backup; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoad, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Copies the address book databases out of the backup, reads them, and puts what was read
        /// in the lists in place of what they held.
        /// </summary>
        private bool OnLoad(AsyncTask task, object state)
        {
            this.syncState = SyncState.Loading;
            this.device.WaitBackup(task);
            ContactManager read = new ContactManager(this.device.GetBackupView(
                "HomeDomain/Library/AddressBook/AddressBook.sqlitedb",
                "HomeDomain/Library/AddressBook/AddressBookImages.sqlitedb",
                "HomeDomain/Library/Accounts/Accounts3.sqlite"));
            bool success = task.ExecuteTask(new LoadContactDBTask(read), task.RemainWeight);
            lock (this.contacts.SyncRoot)
            {
                this.contacts.ListClear();
                this.groups.ListClear();
                this.accounts.Clear();
                foreach (Contact contact in read.Contacts)
                {
                    this.contacts.ListAdd(contact);
                }
                foreach (ContactGroup group in read.Groups)
                {
                    this.groups.ListAdd(group);
                }
                this.accounts.AddRange(read.Accounts);
            }
            this.syncState = success ? SyncState.Loaded : SyncState.Error;
            return success;
        }

        /// <summary>
        /// The contacts load with their manager.
        /// </summary>
        internal class ContactList : DataItemList<Contact, IContact>, IContactList
        {
            private readonly IOSContactManager owner;

            public ContactList(IOSContactManager owner)
            {
                this.owner = owner;
            }

            public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
            public SyncState SyncState { get { return this.owner.SyncState; } }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                return this.owner.Load(completed, userState);
            }

            public IAsyncTask Save(SyncCompletedHandler completed, object userState)
            {
                return this.Save(completed, null, userState);
            }

            public IContact Add()
            {
                throw new NotSupportedException("An iPhone's contacts are only read.");
            }

            public IContact Add(string givenName, string middleName, string familyName)
            {
                return this.Add();
            }

            public IContact Find(int id)
            {
                foreach (Contact contact in this)
                {
                    if (contact.Id == id)
                    {
                        return contact;
                    }
                }
                return null;
            }

            public IContact FindByNumber(string number)
            {
                foreach (Contact contact in this)
                {
                    foreach (IContactNormalProperty phone in contact.PhoneNumbers)
                    {
                        if (phone.Value == number)
                        {
                            return contact;
                        }
                    }
                }
                return null;
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                throw new NotSupportedException("An iPhone's contacts are only read.");
            }
        }

        internal class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList
        {
            public IContactGroup Add()
            {
                throw new NotSupportedException("An iPhone's groups are only read.");
            }

            public IContactGroup Add(string name)
            {
                return this.Add();
            }

            public IContactGroup Find(int id)
            {
                foreach (ContactGroup group in this)
                {
                    if (group.Id == id)
                    {
                        return group;
                    }
                }
                return null;
            }

            public IContactGroup Find(string name)
            {
                foreach (ContactGroup group in this)
                {
                    if (group.Name == name)
                    {
                        return group;
                    }
                }
                return null;
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                throw new NotSupportedException("An iPhone's groups are only read.");
            }
        }

        /// <summary>
        /// Loaded with the contacts.
        /// </summary>
        internal class ContactAccountList : List<IContactAccount>, IContactAccountList
        {
            public IOSContactManager Owner { get; set; }

            public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
            public SyncState SyncState { get { return this.Owner.SyncState; } }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                return this.Owner.Load(completed, userState);
            }

            public IContactAccount Add()
            {
                throw new NotSupportedException("An iPhone's accounts are only read.");
            }

            public IContactAccount Add(string name)
            {
                return this.Add();
            }

            public IContactAccount Find(string accountName)
            {
                return this.Find(account => account.Name == accountName);
            }
        }
    }
}
