/*
 * Coordinates the device's calendars and calendar events, each held in its own list, and keeps an
 * overall sync state for the pair. Load and ClearAll bundle their IQ requests into one
 * MultiIQQueryTask on the device session and route each response to the handler of the list it
 * concerns. They set the overall state once the whole task completes. Save collects the save tasks
 * of every changed calendar and event into one multi-task, and SyncVersion combines both lists'
 * versions.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Diagnostics;
    using ZALRELIN.Common;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Device.Android.Protocols.Packets;

    internal class CalendarManager : ICalendarManager, IMobilePrepareSaveSync
    {
        private AndroidDevice device;
        private CalendarEventList eventList;
        private CalendarList calendarList;
        /// <summary>
        /// Overall state for the pair, separate from each list's own SyncState. It becomes Loaded
        /// only when a whole load or clear task ends with Success.
        /// </summary>
        private SyncState syncState;

        public CalendarManager(AndroidDevice device)
        {
            this.device = device;
            this.calendarList = new CalendarList(this);
            this.eventList = new CalendarEventList(this);
        }

        internal void Reset()
        {
            this.calendarList.Reset();
            this.eventList.Reset();
                this.syncState = SyncState.Initial;
        }

        /// <summary>
        /// Marks both lists dirty as well as the overall state. Because the overall state is then
        /// no longer Loaded, PrepareSave for Save will load again.
        /// </summary>
        internal void MarkDirty()
        {
            this.calendarList.MarkDirty();
            this.eventList.MarkDirty();
            this.syncState = SyncState.Dirty;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Uses a page size of 100 and no per-page handler.
            return Load(100, null, completed, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            this.syncState = SyncState.Loading;
            MultiIQQueryTask multiTask = new MultiIQQueryTask(this.device.Session, OnLoad, completed, userState);
            // The calendar query is sent unpaged, and only while the calendar list is not Loaded.
            // Events are always requested, so a second Load after a successful one sends only the
            // event query.
            if (this.calendarList.SyncState != SyncState.Loaded)
            {
                multiTask.Add(new IQPacket(IQPacketType.get, new IQQuery("calendar")),
                                                        this.calendarList.OnLoad, userState, 3);
            }
            multiTask.Add(new IQPacket(IQPacketType.get, new IQQuery("event", pageSize)),
                                                    this.eventList.OnLoad, pageCompleted, userState, 9);
            multiTask.Start();
            return multiTask;
        }

        private void OnLoad(object sender, SyncCompletedEventArgs args)
        {
            // The combined result of the multi-task decides the overall state: Success sets Loaded
            // and anything else sets Error.
            if (args.Result == SyncResult.Success)
                this.syncState = SyncState.Loaded;
            else
                this.syncState = SyncState.Error;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Combining appends OnClearAll after the caller's handler, so the caller runs before
            // the overall state is updated. A null completed leaves only OnClearAll.
            completed += OnClearAll;
            MultiIQQueryTask multiTask = new MultiIQQueryTask(this.device.Session, completed, userState);
            // Events and calendars each get their own remove request. Each response handler clears
            // only its own list, so one list can end up Loaded and the other Error.
            multiTask.Add(new IQPacket(IQPacketType.set, new MediaIQQuery("event", MediaAction.remove)), OnEventClearAll, userState);
            multiTask.Add(new IQPacket(IQPacketType.set, new MediaIQQuery("calendar", MediaAction.remove)), OnCalendarClearAll, userState);
            multiTask.Start();
            return multiTask;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Clear:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Save:
                    // This checks the overall state, so a Loaded event list alone is not enough.
                    // Load then skips the calendar query if calendars are already Loaded.
                    if (this.SyncState == SyncState.Loaded)
                        return new DummyAsyncTask(true, completed, userState);
                    Loger.WriteLine("Android calendar loading", LogLevel.Trace | LogLevel.Detail);
                    return Load(completed, userState);
                case PurposeOfPrepareSave.SelectEntireDevice:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
                this.syncState = SyncState.Loaded;
            else
                this.syncState = SyncState.Error;
        }

        private void OnEventClearAll(object sender, IQResponseEventArgs e)
        {
            // The local list is emptied only after the device answers with a response. An error
            // keeps the items and marks the list Error.
            if (e.State == IQResponseType.response)
            {
                this.eventList.ListClear();
                this.eventList.SyncState = SyncState.Loaded;
            }
            else
                this.eventList.SyncState = SyncState.Error;
        }
        private void OnCalendarClearAll(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                this.calendarList.ListClear();
                this.calendarList.SyncState = SyncState.Loaded;
            }
            else
                this.calendarList.SyncState = SyncState.Error;
        }

        public AndroidDevice Device
        {
            get { return this.device; }
        }

        public Session Session
        {
            get { return this.device.Session; }
        }

        public ICalendarEventList Events
        {
            get { return this.eventList; }
        }

        public CalendarList Calendars
        {
            get { return this.calendarList; }
        }

        #region Implementation of ICalendarManager

        ICalendarList ICalendarManager.Calendars
        {
            get { return this.calendarList; }
        }

        #endregion

        public CalendarEventList CalendarEventList
        {
            get { return this.eventList; }
        }

        public CalendarList CalendarList
        {
            get { return this.calendarList; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            // Sum of both list versions. For example, events at 4 and calendars at 2 give 6, and a
            // bump to either list raises the sum to 7.
            get { return ((DataItemListInternal)this.eventList).SyncVersion + ((DataItemListInternal)this.calendarList).SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            MultiIQQueryTask multiTask = new MultiIQQueryTask(this.device.Session, completed, userState);
            // Calendar tasks are added before event tasks, and each is built with no per-item
            // callback or user state.
            foreach (Calendar item in this.CalendarList.GetChanges())
            {
                var task = item.GetSaveTask(null, null);
                multiTask.Add(task);
            }

            foreach (CalendarEvent item in this.CalendarEventList.GetChanges())
            {
                var task = item.GetSaveTask(null, null);
                multiTask.Add(task);
            }
            // With no changes the multi-task is started empty. The overall sync state is not
            // changed here.
            multiTask.Start();
            return multiTask;
        }
    }
}
