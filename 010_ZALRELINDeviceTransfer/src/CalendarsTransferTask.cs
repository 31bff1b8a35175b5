using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the calendar events, with their alarms and attendees, each into the destination
    /// calendar of the same name, else into the destination's first calendar. Each event is saved
    /// on its own when the destination saves events one by one, else the events are saved at the
    /// end.
    /// </summary>
    public class CalendarsTransferTask : ContentTransferTask
    {
        public CalendarsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Calendar, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CALENDAR", "Calendar");
        }

        public CalendarsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.CalendarManager.Events.Count;
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.CalendarManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.CalendarManager.Events.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = (ICollection)sourceDevice.CalendarManager.Events;
            }
            this.transferCount = transferItems.Count;
        }

        /// <summary>
        /// Two events are the same when title, start and end match.
        /// </summary>
        private static string MakeSkipDuplicateDictKey(ICalendarEvent item)
        {
            return item.Title + "_" + item.StartTime.Ticks + "_" + item.EndTime.Ticks;
        }

        private ICalendar FindDestCalendar(string name)
        {
            ICalendar first = null;
            foreach (ICalendar calendar in destDevice.CalendarManager.Calendars)
            {
                if (first == null)
                {
                    first = calendar;
                }
                if (TransferUtils.SameText(calendar.Title, name))
                {
                    return calendar;
                }
            }
            return first;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            ICalendarEventList destList = destDevice.CalendarManager.Events;
            bool singleSave = (destList.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;
            // The events go into the destination's calendars, which a plain save has not loaded.
            ICalendarList calendars = destDevice.CalendarManager.Calendars;
            if (calendars.SyncState != SyncState.Loaded)
            {
                res &= ExecuteTask(calendars.Load(null, null), 0);
            }

            Transaction trans = BeginTransaction(destDevice.CalendarManager);
            try
            {
                Dictionary<string, ICalendarEvent> skipDuplicateDict = new Dictionary<string, ICalendarEvent>();
                if (SkipDuplicate)
                {
                    foreach (ICalendarEvent it in destList)
                    {
                        skipDuplicateDict[MakeSkipDuplicateDictKey(it)] = it;
                    }
                }
                foreach (ICalendarEvent item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (skipDuplicateDict.ContainsKey(MakeSkipDuplicateDictKey(item)))
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    ICalendarEvent ev = destList.Add();
                    IMobileAssignable assignable = ev as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    else
                    {
                        ev.Title = item.Title;
                        ev.Description = item.Description;
                        ev.Place = item.Place;
                        ev.StartTime = item.StartTime;
                        ev.EndTime = item.EndTime;
                        ev.Duration = item.Duration;
                        ev.AllDay = item.AllDay;
                        ev.Repeat = item.Repeat;
                        ev.Interval = item.Interval;
                        ev.RepeatUntilTime = item.RepeatUntilTime;
                        ev.Notes = item.Notes;
                        ev.Status = item.Status;
                        ev.HasAlarm = item.HasAlarm;
                        ev.Visibility = item.Visibility;
                        ev.IsTransparency = item.IsTransparency;
                        foreach (ICalendarReminderItem reminder in item.Reminders)
                        {
                            ev.Reminders.Add(reminder.Minutes);
                        }
                        foreach (ICalendarAttendeeItem attendee in item.Attendees)
                        {
                            ev.Attendees.Add(attendee.Name, attendee.Email);
                        }
                    }
                    ICalendar calendar = FindDestCalendar(item.CalendarName);
                    if (calendar != null)
                    {
                        ev.CalendarId = calendar.Id;
                        ev.CalendarName = calendar.Title;
                        ev.AccountName = calendar.AccountName;
                        ev.AccountType = calendar.AccountType;
                    }

                    if (singleSave)
                    {
                        curTask = ev.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the events below: the item counts as done now.
                        OnSaveItemCompleted(ev, new SyncItemCompletedEventArgs(null, ev, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
                    }
                }

                if (!singleSave && !IsCancelled && !inTransaction && CanBatchSave(destList))
                {
                    curTask = IMobileSyncHelper.Save(destList);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                }
            }
            finally
            {
                res &= Commit(trans, 0);
                if (!res)
                {
                    destList.RejectChanges();
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.CalendarManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.CalendarManager; }
        }
    }
}
