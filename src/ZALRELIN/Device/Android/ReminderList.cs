using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The reminders: the events of the phone's reminder calendar (ReminderManager). A load reads
    /// the calendars (when they are not loaded) and the events; a save adds the reminder calendar
    /// when it is new, then writes the reminders that changed.
    /// </summary>
    internal class ReminderList : DataItemList<Reminder, IReminder>, IReminderList
    {
        private readonly ReminderManager owner;

        public ReminderList(ReminderManager owner)
        {
            this.owner = owner;
        }

        public SyncState SyncState { get; internal set; }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        private CalendarManager Calendars
        {
            get { return owner.Device.CalendarManager; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Loading;
            return AsyncTask.NewTask("Load reminders", delegate(AsyncTask task)
            {
                if (Calendars.Calendars.SyncState != SyncState.Loaded && !task.ExecuteTask(Calendars.Calendars.Load(null, null)))
                    return Done(false);
                int calendarId = owner.GetReminderCalender().Id;
                List<Reminder> read = new List<Reminder>();
                IAsyncTask events = Calendars.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("event", 100)), delegate(object sender, IQResponseEventArgs e)
                {
                    if (e.State != IQResponseType.response)
                        return;
                    foreach (CalendarEventNode node in e.GetResponse<CalendarEventResponse>().items ?? new CalendarEventNode[0])
                    {
                        if (node.calendarid == calendarId)
                            read.Add(new Reminder(Calendars, node));
                    }
                }, null, null);
                if (!task.ExecuteTask(events))
                    return Done(false);
                lock (SyncRoot)
                {
                    ListClear();
                    foreach (Reminder reminder in read)
                    {
                        ListAdd(reminder);
                        reminder.AcceptChanges();
                    }
                    IncVersion();
                }
                return Done(true);
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            SyncState = SyncState.Saving;
            return AsyncTask.NewTask("Save reminders", delegate(AsyncTask task)
            {
                Calendar calendar = owner.GetReminderCalender();
                if (calendar.ItemState == DataItemState.Added && !task.ExecuteTask(calendar.Save(null, null)))
                    return Done(false);
                MultiIQQueryTask save = new MultiIQQueryTask(Calendars.Session, null, null);
                foreach (Reminder reminder in GetChanges())
                {
                    reminder.CalendarId = calendar.Id;
                    save.Add(reminder.GetSaveTask(itemCompleted, userState));
                }
                return Done(task.ExecuteTask(save));
            }, allCompleted, userState).Start(ExpectTaskState.Running);
        }

        public IReminder Add(string title, DateTime dueTime)
        {
            Reminder reminder = new Reminder(Calendars, owner.GetReminderCalender().Id, title, dueTime);
            Add(reminder);
            return reminder;
        }

        public IReminder Find(int id)
        {
            foreach (Reminder reminder in this)
            {
                if (reminder.Id == id)
                    return reminder;
            }
            return null;
        }

        private bool Done(bool ok)
        {
            SyncState = ok ? SyncState.Loaded : SyncState.Error;
            return ok;
        }
    }
}
