/*
 * Holds the device's calendars following the same pattern as the event list, but Load sends one
 * unpaged "calendar" query and OnLoad replaces the whole list in a single response. Save batches
 * Calendar.GetSaveTask results for changed calendars into one MultiIQQueryTask. CheckAdd returns
 * the calendar with a given title, creating it locally if none exists.
 */
using IQResponseEvent = ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
    {
        private CalendarManager owner;
        private SyncState syncState;

        internal CalendarList(CalendarManager owner)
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
            syncState = SyncState.Processing;
            IQQuery calQuery = new IQQuery("calendar");
            IQPacket getCalPacket = new IQPacket(IQPacketType.get, calQuery);
            // No page callback is passed, so the whole list arrives in one response.
            return owner.Session.SendIQPacket(getCalPacket, OnLoad, completed, userState);
        }

        internal void OnLoad(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // The list is cleared before parsing, so a response with no items leaves it empty;
                // the clear happens outside the lock below.
                this.ListClear();
                CalendarResponse response = e.GetResponse<CalendarResponse>();
                if (response.items != null)
                {
                    lock (this.SyncRoot)
                    {
                        foreach (CalendarNode node in response.items)
                        {
                            Calendar calendar = new Calendar(owner, node);
                            this.ListAdd(calendar);
                            // Accepting changes keeps freshly loaded calendars out of GetChanges.
                            calendar.AcceptChanges();
                        }
                    }
                }
                syncState = SyncState.Successful;
                IncVersion();
            }
            else
            {
                syncState = SyncState.Failed;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            syncState = SyncState.Saving;
            MultiIQQueryTask queryTask = new MultiIQQueryTask(this.owner.Session, OnSaveItems, allCompleted, userState);
            Calendar[] changes = this.GetChanges();
            foreach (Calendar item in changes)
            {
                // A New calendar whose add has already succeeded or is still running contributes
                // null from GetSaveTask.
                queryTask.Add(item.GetSaveTask(itemCompleted, userState));
            }
            queryTask.Start();
            return queryTask;
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
            {
                syncState = SyncState.Successful;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            return Save(allCompleted, null, userState);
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

        public ICalendar Add()
        {
            Calendar calendar = new Calendar(owner);
            Add(calendar);
            return calendar;
        }

        public ICalendar Find(int id)
        {
            foreach (ICalendar calendar in this)
            {
                if (calendar.Id == id)
                {
                    return calendar;
                }
            }
            return null;
        }

        /// <summary>
        /// The lock spans search and creation, so two callers asking for the same title get one
        /// calendar. Titles match with exact, case-sensitive string equality, and a new calendar is
        /// only added to the list, not saved. For example, CheckAdd("Work") called twice returns
        /// the same object, created the first time with account "Reminders" of type "LOCAL".
        /// </summary>
        public Calendar CheckAdd(string name)
        {
            Calendar retCalendar = null;
            lock (SyncRoot)
            {
                foreach (Calendar calendar in this)
                {
                    if (calendar.Title == name)
                    {
                        return calendar;
                    }
                }
                retCalendar = (Calendar)Add();
                retCalendar.Title = name;
                retCalendar.AccountName = "Reminders";
                retCalendar.AccountType = "LOCAL";
                return retCalendar;
            }
        }
    }
}
