/*
 * Manages the reminders of an Android device and the sync steps run around a backup, a restore or
 * a switch into tool mode. The reminder list does its own loading. This class decides, for each
 * purpose, whether to load the list, clear it or do nothing. It also looks up the calendar that
 * reminders are kept in.
 */
using System;
using System.Diagnostics;

using ZALRELIN.Common;


namespace ZALRELIN.Device.Android
{
    class ReminderManager : IReminderManager, IMobilePrepareSaveSync
    {
        internal const string reminderCalendarName = "Reminders";

        AndroidDevice device;
        ReminderList list;
        Calendar reminderCalender;

        internal bool reminderSaved = false;

        public ReminderManager(AndroidDevice androidDevice)
        {
            device = androidDevice;

            list = new ReminderList(this);
        }

        /// <summary>
        /// Puts the list back to its initial state and empties it, so a later load starts fresh.
        /// </summary>
        internal void Reset()
        {
            list.SyncState = SyncState.Initialized;
            list.ListClear();
        }

        internal void MarkDirty()
        {
            list.SyncState = SyncState.Modified;
        }

        #region IMobileResManager members

        public AndroidDevice Device
        {
            get { return device; }
        }

        public IReminderList Reminders
        {
            get { return list; }
        }


        public Calendar GetReminderCalender()
        {
            // The calendar is fetched by name on first use and cached for later calls.
            if (this.reminderCalender == null)
            {
                this.reminderCalender = device.CalendarManager.Calendars.CheckAdd(reminderCalendarName);

                Trace.WriteLine("ReminderManager: calendar id" + this.reminderCalender.Id);
            }

            return this.reminderCalender;
        }
        #endregion

        #region IMobilePrepareSaveSync members

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // Empties the list locally and marks it loaded, so a later backup PrepareSave won't
            // load it; the task finishes at once with success.
            list.ListClear();
            list.SyncState = ZALRELIN.Device.SyncState.Loaded;
            list.IncVersion();
            list.SyncState = ZALRELIN.Device.SyncState.Loaded;

            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                // A restore needs nothing prepared beforehand.
                case PurposeOfPrepareSave.Restore:
                    return new DummyAsyncTask(true, completed, userState);

                case PurposeOfPrepareSave.Backup:
                    // A backup needs the list loaded; an already loaded list is used as it is.
                    if (this.list.SyncState == ZALRELIN.Device.SyncState.Loaded)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        Loger.WriteLine("Android reminder loading");
                        return list.Load(completed, userState);
                    }

                // Entering tool mode starts with an empty reminder list.
                case PurposeOfPrepareSave.EnterToolMode:
                    return ClearAll(completed, userState);

                default:
                    // Any other purpose value throws.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            // There is no check step: the returned task is null and completed is never called
            // here.
            return null;
        }

        #endregion
    }
}
