/*
 * Holds the calendar events read from the device and writes local changes back, tracking progress
 * in syncState. Load sends a paged "event" get query, and OnLoad clears the list on the first
 * page, appends each page, and marks success only on the last page. Save gathers a save task from
 * each changed event into one MultiIQQueryTask. Reset and MarkDirty change only the state, and
 * Reset also empties the list.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        private SyncState syncState;
        private CalendarManager owner;

        internal CalendarEventList(CalendarManager owner)
        {
            this.owner = owner;
        }

        internal void Reset()
        {
            syncState = SyncState.Reset;
            this.ListClear();
        }

        internal void MarkDirty()
        {
            syncState = SyncState.Dirty;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Defaults to pages of 100 events with no per-page callback.
            return Load(100, null, completed, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted,
            SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Processing;
            IQQuery eventQuery = new IQQuery("event",
                pageSize);
            IQPacket getEventPacket = new IQPacket(IQPacketType.get, eventQuery);
            return owner.Session.SendIQPacket(getEventPacket, OnLoad, pageCompleted, completed,
                userState);
        }

        /// <summary>
        /// Runs once per page; a failed page sets Failed and keeps whatever earlier pages added.
        /// </summary>
        internal void OnLoad(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();
                if (response.IsFirstPage)
                {
                    this.ListClear();
                }
                if (response.items != null)
                {
                    foreach (CalendarEventNode node in response.items)
                    {
                        // A node that fails to parse is logged and skipped so the rest of the page
                        // still loads.
                        try
                        {
                            CalendarEvent item = new CalendarEvent(owner, node);
                            this.ListAdd(item);
                            // Accepting changes right after adding keeps loaded events out of
                            // GetChanges, so a later Save does not write them back.
                            item.AcceptChanges();
                        }
                        catch (Exception ex)
                        {
                            Loger.Write("Parse calendar event Error:", ex);
                        }
                    }
                }
                // Until the last page arrives, the state stays Processing and the version is not
                // raised.
                if (response.IsLastPage)
                {
                    syncState = SyncState.Successful;
                    IncVersion();
                }
            }
            else
            {
                syncState = SyncState.Failed;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        /// <summary>
        /// Only items returned by GetChanges produce tasks, and itemCompleted is passed to each
        /// item's task.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            syncState = SyncState.Saving;
            MultiIQQueryTask queryTask = new MultiIQQueryTask(this.owner.Session, OnSaveItems, allCompleted, userState);
            CalendarEvent[] changes = this.GetChanges();
            foreach (CalendarEvent item in changes)
            {
                queryTask.Add(item.GetSaveTask(itemCompleted, userState));
            }
            queryTask.Start();
            return queryTask;
        }

        /// <summary>
        /// On any other result the state stays Saving.
        /// </summary>
        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
            {
                syncState = SyncState.Successful;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Standard; }
        }

        public ICalendarEvent Add()
        {
            CalendarEvent calendarEvent = new CalendarEvent(owner);
            Add(calendarEvent);
            return calendarEvent;
        }

        ICalendarEvent ICalendarEventList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear scan that returns the first event with a matching id, or null.
        /// </summary>
        public CalendarEvent Find(int id)
        {
            foreach (CalendarEvent calendarEvent in this)
            {
                if (calendarEvent.Id == id)
                {
                    return calendarEvent;
                }
            }
            return null;
        }
    }
}
