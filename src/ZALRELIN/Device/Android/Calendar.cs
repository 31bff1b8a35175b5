/*
 * Represents one calendar on the Android device, converting between the local record and
 * CalendarNode packets and saving itself over the owner CalendarManager's session. Save and
 * GetSaveTask choose an IQ task by ItemState, and DataItemDelayIQQueryTask builds the packet
 * through GetSaveQuery only when the task runs. A new calendar starts with a random local id. When
 * the device answers an add or update, OnAddItem swaps in the device's id and re-points events in
 * owner.Events that still carry the old id. The task field and IsRealCalendarID together keep a
 * new calendar from being added twice.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Base;
using System.Diagnostics;

namespace ZALRELIN.Device.Android
{
    class Calendar : BaseCalendar<Calendar.CalRecord>, ICalendar
    {
        public class CalRecord : BaseCalendarRecord
        {
            /// <summary>
            /// The device's calendarname becomes the record's title.
            /// </summary>
            public void FromNode(CalendarNode node)
            {
                id = node.id;
                title = node.calendarname;
                accountName = node.accountname;
                accountType = node.accounttype;
            }

            /// <summary>
            /// Only New and Updated states send name and account fields, and the account type sent
            /// is "LOCAL" whatever accountType holds; a delete sends the id alone.
            /// </summary>
            public CalendarNode ToNode(DataItemState state)
            {
                CalendarNode node = new CalendarNode();
                node.id = id;
                if (state == DataItemState.New || state == DataItemState.Updated)
                {
                    node.calendarname = title;
                    node.accountname = accountName;
                    node.accounttype = "LOCAL";
                }
                // Both fields copy node.accountname, so they hold the account name only when the
                // branch above set it.
                node.ca__name = node.accountname;
                node.owner__account = node.accountname;
                return node;
            }
        }

        private CalendarManager owner;
        /// <summary>
        /// Last save task built for this calendar; while the calendar is New, its status decides
        /// whether another add is sent.
        /// </summary>
        private IQQueryTask task = null;
        /// <summary>
        /// Set only by OnAddItem, once the device has returned its own id for this calendar.
        /// </summary>
        private bool IsRealCalendarID = false;

        internal Calendar(CalendarManager owner)
        {
            this.owner = owner;
            // A random non-negative int seeded from a fresh Guid hash serves as a local id until
            // OnAddItem replaces it with the device's id.
            Record.id = new System.Random(Guid.NewGuid().GetHashCode()).Next();
        }

        internal Calendar(CalendarManager owner, CalendarNode node)
        {
            this.owner = owner;
            Record.FromNode(node);
        }

        /// <summary>
        /// Returns a DummyAsyncTask built with true when no add is needed, otherwise the started
        /// task; it returns null when GetSaveTask has nothing to send, such as a delete with Id 0.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            if (ItemState == DataItemState.New)
            {
                Trace.WriteLine("Calendar save 1 calendar id" + this.Id.ToString());
                // These checks repeat those in GetSaveTask so that Save can hand back a dummy task
                // rather than null.
                if (IsRealCalendarID || (task != null && task.IsSuccessCompleted))
                {   // 原来就有或者已经在列表上添加了这个Calendar，就不需要继续添加.
                    Trace.WriteLine("Calendar save 2 calendar id" + this.Id.ToString());
                    return new DummyAsyncTask(true, completed, userState);
                }
                else if (task != null && !task.IsCompleted)
                {   // 原来的在Callback进行时，调用WaitDone等待结果.
                    Trace.WriteLine("Calendar save 3 calendar id" + this.Id.ToString());
                    // Blocks the calling thread until the earlier add finishes, then returns a
                    // dummy task without looking at that task's result.
                    task.WaitDone();
                    Trace.WriteLine("Calendar save 3 calendar end id" + this.Id.ToString());
                    return new DummyAsyncTask(true, completed, userState);
                }
                Trace.WriteLine("Calendar save 4 calendar id" + this.Id.ToString());
                task = GetSaveTask(completed, userState);
                if (task != null)
                {
                    task.Start(owner.Session);
                }
            }
            else
            {
                Trace.WriteLine("Calendar save 5 calendar id" + this.Id.ToString());
                task = GetSaveTask(completed, userState);
                if (task != null)
                {
                    task.Start(owner.Session);
                }
            }
            return task;
        }

        /// <summary>
        /// Builds a task without starting it, which lets a list batch several tasks into one
        /// MultiIQQueryTask; null means there is nothing to send.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (ItemState)
            {
                case DataItemState.New:
                    if (IsRealCalendarID || (task != null && task.IsSuccessCompleted))
                    { // 原来就有或者已经在列表上添加了这个Calendar，就不需要继续添加.
                        Trace.WriteLine("Calendar GetSaveTask 1 calendar id" + this.Id.ToString());
                        return null;
                    }
                    else if (task != null && !task.IsCompleted)
                    {  // 原来的在Callback进行时，调用WaitDone等待结果.
                        Trace.WriteLine("Calendar GetSaveTask 2 calendar id" + this.Id.ToString());
                        task.WaitDone();
                        Trace.WriteLine("Calendar GetSaveTask 2 calendar end id" + this.Id.ToString());
                        return null;
                    }
                    Trace.WriteLine("Calendar GetSaveTask 3 calendar id" + this.Id.ToString());
                    // Kept in the field so later calls see this add as running or done and do not
                    // send it again.
                    task = GetSaveTask(OnAddItem, completed, userState);
                    return task;
                case DataItemState.Deleted:
                    // Id 0 means the calendar has no id to remove, so the change is accepted
                    // locally and completed is raised at once with Successful.
                    if (this.Id == 0)
                    {
                        this.AcceptChanges();
                        if (completed != null)
                        {
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Successful, 0,
                                string.Empty, SyncItemAction.Add));
                        }
                        return null;
                    }
                    else
                    {
                        // No response callback, since a delete returns no id to apply.
                        return GetSaveTask(null, completed, userState);
                    }
                case DataItemState.Updated:
                    // Updates also go through OnAddItem, so an id returned in an update response
                    // is applied as well.
                    return GetSaveTask(OnAddItem, completed, userState);
            }
            return null;
        }

        private IQQueryTask GetSaveTask(IQResponseEventHandler callback,
            SyncItemCompletedHandler completed, object userState)
        {
            return new DataItemDelayIQQueryTask(this, new GetIQQueryHandler(GetSaveQuery), callback, completed, userState);
        }

        /// <summary>
        /// Reads ItemState when the delayed task runs; any state other than New, Deleted or Updated
        /// gives a null packet.
        /// </summary>
        private IQPacket GetSaveQuery(IDataItem dataItem)
        {
            MediaAction action = MediaAction.none;
            switch (ItemState)
            {
                case DataItemState.New:
                    action = MediaAction.add;
                    break;
                case DataItemState.Deleted:
                    action = MediaAction.remove;
                    break;
                case DataItemState.Updated:
                    action = MediaAction.update;
                    break;
            }
            if (action != MediaAction.none)
            {
                return new IQPacket(IQPacketType.set,
                    new CalendarQuery(action, this.Record.ToNode(ItemState)));
            }
            return null;
        }

        /// <summary>
        /// Only the first returned node is used, because the loop always breaks after one pass. For
        /// example, if the local id is 12345 and the device answers id 7 with oldid 12345,
        /// Record.id becomes 7 and each event with CalendarId 12345 that is not yet real is moved
        /// to 7.
        /// </summary>
        private void OnAddItem(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                CalendarResponse response = e.GetResponse<CalendarResponse>();
                if (response.items != null)
                {
                    foreach (CalendarNode node in response.items)
                    {
                        if (node.id == 0 || node.oldid == 0 || node.id == 0)
                        {
                            break;
                        }
                        this.Record.id = node.id;
                        IsRealCalendarID = true;

                        // Each ICalendarEvent is cast to CalendarEvent by the foreach.
                        foreach (CalendarEvent calendarEvent in (IEnumerable<ICalendarEvent>)owner.Events)
                        {
                            if (calendarEvent.CalendarId == node.oldid
                                && (!calendarEvent.IsRealCalendarID))
                            {
                                calendarEvent.CalendarId = this.Record.id;
                                calendarEvent.IsRealCalendarID = true;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null or non-ICalendar src leaves the calendar unchanged; an empty account type
        /// defaults to "LOCAL" and an empty account name to "My calendar".
        /// </summary>
        public virtual void Assign(object src)
        {
            if (src == null)
            {
                return;
            }

            ICalendar c = src as ICalendar;

            if (c != null)
            {
                this.Id = c.Id;
                this.Title = c.Title;
                this.AccountType = string.IsNullOrEmpty(c.AccountType) ? "LOCAL" : c.AccountType;
                this.AccountName = string.IsNullOrEmpty(c.AccountName) ? "My calendar" : c.AccountName;
            }
            return;
        }
    }
}
