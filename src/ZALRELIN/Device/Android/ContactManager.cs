using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's contacts with their groups and accounts, and the labels their properties use.
    /// A load reads the groups and accounts before the contacts, so that the groups' member counts
    /// are made as the contacts come. The contacts of the phone's own store are saved in the file
    /// manager's transaction when one is open (IMobileTransaction), in batches at its commit.
    /// Before a transfer's save (IMobilePrepareSaveSync) it loads the contacts to compare with, or
    /// removes them from the phone.
    /// </summary>
    internal class ContactManager : IContactManager, IMobileTransaction, IMobilePrepareSaveSync
    {
        private readonly AndroidDevice device;
        private readonly ContactList contacts;
        private readonly ContactGroupList groups;
        private readonly ContactAccountList accounts;
        private readonly LabelList labels = new LabelList();
        private SyncState syncState;

        public ContactManager(AndroidDevice device)
        {
            this.device = device;
            contacts = new ContactList(this, device);
            groups = new ContactGroupList(this);
            accounts = new ContactAccountList(device);
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public Session Session
        {
            get { return device.Session; }
        }

        public ContactList Contacts
        {
            get { return contacts; }
        }

        IContactList IContactManager.Contacts
        {
            get { return contacts; }
        }

        public ContactGroupList Groups
        {
            get { return groups; }
        }

        IContactGroupList IContactManager.Groups
        {
            get { return groups; }
        }

        public IContactAccountList Accounts
        {
            get { return accounts; }
        }

        public LabelList Labels
        {
            get { return labels; }
        }

        IContactPropertyLabelList IContactManager.Labels
        {
            get { return labels; }
        }

        public ContactCapacitabilities Capacitabibities
        {
            get { return ContactCapacitabilities.Groups | ContactCapacitabilities.CustomLabels | ContactCapacitabilities.MultiOrganizations | ContactCapacitabilities.MultiNickNames | ContactCapacitabilities.MultiNotes | ContactCapacitabilities.MultiDates | ContactCapacitabilities.IMLabels; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SyncWithTask | MobileSyncMethods.SyncWithCompletedHandler; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ThreadSafe | MobileSyncSupports.SyncVersion; }
        }

        /// <summary>
        /// Groups, accounts, then contacts; it succeeds when all three loaded.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            return AsyncTask.NewTask("Load contacts", delegate(AsyncTask task)
            {
                bool ok = task.ExecuteTask(groups.Load(null, null)) && task.ExecuteTask(accounts.Load(null, null)) && task.ExecuteTask(contacts.Load(null, null));
                syncState = ok ? SyncState.Loaded : SyncState.Error;
                return ok;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        /// <summary>
        /// A contact's save waits for the commit of the file manager's transaction when one is
        /// open; otherwise it runs now.
        /// </summary>
        public void AddTaskDelayCommit(AsyncTask task)
        {
            device.FileManager.AddTaskDelayCommit(task);
        }

        public int BatchCount
        {
            get { return device.FileManager.BatchCount; }
        }

        /// <summary>
        /// Only the phone's own store queues its saves; the app's are sent one by one.
        /// </summary>
        public bool BeginTransaction()
        {
            return device.Connection.IsLocalConnection && device.FileManager.BeginTransaction();
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler completed, object userState)
        {
            return device.FileManager.Commit(batchCount, completed, userState);
        }

        public void Rollback()
        {
            device.FileManager.Rollback();
        }

        /// <summary>
        /// Removes every contact on the phone through the app; the list is emptied once it answers.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return Session.SendIQPacket(new IQPacket(IQPacketType.set, new MediaIQQuery("contact", MediaAction.remove)), OnClearAll, completed, userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
            {
                syncState = SyncState.Error;
                return;
            }
            contacts.ListClear();
            contacts.SyncState = SyncState.Loaded;
            syncState = SyncState.Loaded;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return IMobilePrepareSaveSyncHelper.PrepareSave(purpose, syncState == SyncState.Loaded, Load, ClearAll, completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        internal void Reset()
        {
            syncState = SyncState.Initial;
            contacts.SyncState = SyncState.Initial;
            contacts.ListClear();
            groups.SyncState = SyncState.Initial;
            groups.ListClear();
        }

        internal void MarkDirty()
        {
            syncState = SyncState.Dirty;
            contacts.SyncState = SyncState.Dirty;
            groups.SyncState = SyncState.Dirty;
        }

        /// <summary>
        /// The labels the contacts' properties use, by property kind. A label met on a property
        /// that is not yet known is added as the user's own.
        /// </summary>
        internal class LabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
        {
            public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
            {
                Label label = new Label(id, labelName, dispName, type, kind);
                lock (this)
                    Add(label);
                return label;
            }

            public void CheckAdd(string name, PropertyLabelType type)
            {
                if (string.IsNullOrEmpty(name))
                    return;
                lock (this)
                {
                    if (Find(name, type) == null)
                        Add(Count + 1, name, name, type, PropertyLabelKind.User);
                }
            }

            public void CheckAdd(INamedProperty property, PropertyLabelType type)
            {
                CheckAdd(property.Name, type);
            }

            public IContactPropertyLabel Find(int id, PropertyLabelType type)
            {
                lock (this)
                    return base.Find(l => l.Id == id && l.LabelType == type);
            }

            public IContactPropertyLabel Find(string id, PropertyLabelType type)
            {
                lock (this)
                    return base.Find(l => l.LabelName == id && l.LabelType == type);
            }

            public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
            {
                lock (this)
                    return FindAll(l => l.LabelType == type).ToArray();
            }

            private class Label : IContactPropertyLabel
            {
                public Label(int id, string labelName, string name, PropertyLabelType type, PropertyLabelKind kind)
                {
                    Id = id;
                    LabelName = labelName;
                    Name = name;
                    LabelType = type;
                    Kind = kind;
                }

                public int Id { get; private set; }

                public string Name { get; private set; }

                public string LabelName { get; private set; }

                public PropertyLabelType LabelType { get; private set; }

                public PropertyLabelKind Kind { get; private set; }
            }
        }
    }
}
