using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A contact group of the phone. Its save sends an add, update or remove of the group; an add
    /// is answered with the phone's id, which the group then takes.
    /// </summary>
    internal class ContactGroup : DataItem<ContactGroup.GroupRecord>, IContactGroup
    {
        private readonly ContactManager owner;

        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
            Record.id = new System.Random(System.Guid.NewGuid().GetHashCode()).Next();
        }

        internal ContactGroup(ContactManager owner, string name)
            : this(owner)
        {
            Record.name = name;
        }

        internal ContactGroup(ContactManager owner, ContactGroupResponse.GroupNode node)
        {
            this.owner = owner;
            Record.id = node.id;
            Record.name = node.name;
            Record.note = node.note;
            Record.accountName = node.accountname;
            Record.accountType = node.accounttype;
        }

        public int Id
        {
            get { return Record.id; }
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
            get { return Record.accountName; }
            set { Record.accountName = value; }
        }

        public string AccountType
        {
            get { return Record.accountType; }
            set { Record.accountType = value; }
        }

        /// <summary>
        /// Counted as the contacts load.
        /// </summary>
        public int MemberCount { get; set; }

        /// <summary>
        /// The loaded contacts in the group.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                List<IContact> members = new List<IContact>();
                foreach (Contact contact in owner.Contacts)
                {
                    if (contact.Groups.Contains(Id))
                        members.Add(contact);
                }
                return members.ToArray();
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(owner.Session);
            return task;
        }

        /// <summary>
        /// Null for an unchanged group.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MediaAction action;
            switch (ItemState)
            {
                case DataItemState.Added:
                    action = MediaAction.add;
                    break;
                case DataItemState.Deleted:
                    action = MediaAction.remove;
                    break;
                case DataItemState.Modified:
                    action = MediaAction.update;
                    break;
                default:
                    return null;
            }
            ContactGroupResponse.GroupNode node = new ContactGroupResponse.GroupNode { id = Id, name = Name, note = Note, accountname = AccountName, accounttype = AccountType };
            return new DataItemIQQueryTask(this, new IQPacket(IQPacketType.set, new ContactGroupQuery(action, node)),
                action == MediaAction.add ? OnAdded : (IQResponseEventHandler)null, completed, userState);
        }

        private void OnAdded(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
                return;
            ContactGroupResponse response = e.GetResponse<ContactGroupResponse>();
            if (response.items != null && response.items.Length > 0 && response.items[0].id != 0)
                Record.id = response.items[0].id;
            AcceptChanges();
        }

        internal class GroupRecord : DataRecord
        {
            public int id;
            public string name;
            public string note;
            public string accountName;
            public string accountType;
        }
    }
}
