/*
 * Represents one call-history entry and moves it between its protocol form and local state.
 * CallRecord.FromNode and ToNode translate CallLogNode fields, times and call types. The save
 * methods wrap ToNode output in a CalllogQuery set packet chosen by ItemState, and OnAddItem
 * stores the id the device returns after an add. ContactName resolves a display name through the
 * owning CallManager's device contacts. Save builds the task and starts it on the owner's session
 * itself, while GetSaveTask leaves starting to the caller, such as a batch save.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class CallItem : BaseCalllog<CallItem.CallRecord>, ICallItem
    {
        /// <summary>
        /// Supplies the session for saving and the device whose contact list is searched for names.
        /// </summary>
        private CallManager owner;

        public CallItem(CallManager owner)
        {
            this.owner = owner;
        }

        public CallItem(CallManager owner, CallLogNode node)
        {
            this.owner = owner;
            this.Record.FromNode(node);
        }

        /// <summary>
        /// Builds a new local entry marked read, with its id taken from a Random seeded by a new
        /// Guid's hash.
        /// </summary>
        public CallItem(CallManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;

            Random id = new Random(Guid.NewGuid().GetHashCode());
            this.Record.id = id.Next();
            this.Record.read = true;
        }

        public override IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // A null task means nothing needed sending, and null is returned without starting
            // anything.
            IQQueryTask task = this.GetSaveTask(completed, userState);
            if (task != null)
            {
                task.Start(this.owner.Session);
            }
            return task;
        }

        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Add:
                    return this.GetSaveTask(MediaAction.add, this.OnAddItem, completed, userState);
                case DataItemState.Deleted:
                    // An Id of 0 has no device record to remove, so the deletion is accepted
                    // locally and reported to completed as a successful Remove with no packet.
                    if (this.Id == 0)
                    {
                        this.AcceptChanges();
                        if (completed != null)
                        {
                            completed(this, new SyncItemCompletedEventArgs(userState, this, Device.SyncResult.Success, 0, string.Empty, SyncItemAction.Remove));
                        }
                        return null;
                    }
                    else
                    {
                        return this.GetSaveTask(MediaAction.remove, null, completed, userState);
                    }
                case DataItemState.Modified:
                    return this.GetSaveTask(MediaAction.update, null, completed, userState);
                default:
                    return null;
            }
        }

        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            // ToNode fills only the id for a remove, and the full fields for add and update.
            IQPacket packet = new IQPacket(IQPacketType.set, new CalllogQuery(action, this.Record.ToNode(ItemState)));
            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }
        
        /// <summary>
        /// The first non-zero id in the add response becomes the record id and the item is
        /// accepted; without one the item stays in the Add state.
        /// </summary>
        private void OnAddItem(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response && this.ItemState == DataItemState.Add)
            {
                CallLogResponse response = e.GetResponse<CallLogResponse>();
                if (response.items != null)
                {
                    foreach (CallLogNode node in response.items)
                    {
                        if (node.id != 0)
                        {
                            this.Record.id = node.id;
                            this.AcceptChanges();
                            break;
                        }
                    }
                }
            }
        }

        public override string ContactName
        {
            get
            {
                // Only an empty cached name triggers a lookup; once found, the name is stored in
                // the base and reused.
                if (string.IsNullOrEmpty(base.ContactName))
                {
                    IContact contact = null;
                    // With no known contact id, the number is looked up and a match's id is
                    // cached; otherwise, or when no match is found, the lookup falls back to
                    // ContactId.
                    if (this.ContactId == 0)
                    {
                        contact = this.owner.Device.ContactManager.Contacts.FindByNumber(this.Number);
                        if (contact != null)
                        {
                            this.ContactId = contact.Id;
                        }
                    }

                    if (contact == null)
                    {
                        contact = this.owner.Device.ContactManager.Contacts.Find(this.ContactId);
                    }

                    if (contact != null)
                    {
                        base.ContactName = contact.FullName;
                    }
                }

                if (!string.IsNullOrEmpty(base.ContactName))
                {
                    return base.ContactName;
                }

                // Without a name, the number itself is shown.
                return this.Number;
            }
            set
            {
                base.ContactName = value;
            }
        }

        /// <summary>
        /// Adds translation between CallLogNode and the base call-log record fields.
        /// </summary>
        internal class CallRecord : BaseCalllogRecord
        {
            public void FromNode(CallLogNode node)
            {
                this.id = node.id;
                this.number = node.number;
                this.contactName = node.name;

                // Node times pass through AndroidUtils.UTCToDateTime, and durations arrive in
                // milliseconds, so 90000 becomes 1 minute 30 seconds.
                this.time = AndroidUtils.UTCToDateTime(node.time);
                this.duration = TimeSpan.FromMilliseconds(node.duration);

                switch (node.type)
                {
                    case CallLogType.IncomingCall:
                        this.calltype = CallType.Incomming;
                        break;
                    case CallLogType.IncomingMissed:
                        this.calltype = CallType.Missed;
                        break;
                    case CallLogType.OutgoingCall:
                        // An outgoing call of zero milliseconds is read as Rejected: duration 0
                        // gives Rejected and 45000 gives Outgoing. ToNode reverses this by writing
                        // Rejected as an outgoing call with duration 0.
                        if (this.duration.TotalMilliseconds > 0)
                        {
                            this.calltype = CallType.Outgoing;
                        }
                        else
                        {
                            this.calltype = CallType.Rejected;
                        }
                        break;
                    case CallLogType.Unsaved:
                        this.calltype = CallType.Unknown;
                        break;
                    // Voicemail and any unlisted type read as Missed, which ToNode later writes
                    // back as IncomingMissed.
                    case CallLogType.VoiceMail:
                        this.calltype = CallType.Missed;
                        break;
                    default:
                        this.calltype = CallType.Missed;
                        break;
                }

                this.contactid = node.contactid;
            }

            /// <summary>
            /// For Deleted and any other state besides Add and Modified, the node carries only the
            /// id.
            /// </summary>
            public CallLogNode ToNode(DataItemState state)
            {
                CallLogNode node = new CallLogNode();
                node.id = this.id;
                switch (state)
                {
                    case DataItemState.Add:
                    case DataItemState.Modified:
                        // An empty or null number is sent as a single space.
                        node.number = !string.IsNullOrEmpty(this.number) ? number : " ";
                        node.time = AndroidUtils.DateTimeToUTC(this.time);
                        // Duration is written as positive milliseconds, so a TimeSpan of -2
                        // seconds becomes 2000.
                        node.duration = (long)Math.Abs(this.duration.TotalMilliseconds);
                        node.name = this.contactName;
                        switch (this.calltype)
                        {
                            case CallType.Incomming:
                                node.type = CallLogType.IncomingCall;
                                break;
                            case CallType.Missed:
                                node.type = CallLogType.IncomingMissed;
                                break;
                            case CallType.Outgoing:
                                node.type = CallLogType.OutgoingCall;
                                break;
                            case CallType.Rejected:
                                node.type = CallLogType.OutgoingCall;
                                node.duration = 0;
                                break;
                            case CallType.Unknown:
                                node.type = CallLogType.Unsaved;
                                break;
                            default:
                                node.type = CallLogType.IncomingMissed;
                                break;
                        }
                        node.contactid = this.contactid;
                        break;
                }

                return node;
            }
        }
    }
}
