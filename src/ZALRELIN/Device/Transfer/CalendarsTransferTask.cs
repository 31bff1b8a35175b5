using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the calendar events, with their alarms and attendees, each into the destination
    /// calendar of the same name, else into the destination's first calendar.
    /// </summary>
    public class CalendarsTransferTask : RecordsTransferTask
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

        protected override ICollection ListOf(IMobileDevice device)
        {
            return (ICollection)device.CalendarManager.Events;
        }

        /// <summary>
        /// Two events are the same when title, start and end match.
        /// </summary>
        protected override string KeyOf(object item)
        {
            ICalendarEvent ev = (ICalendarEvent)item;
            return ev.Title + "_" + ev.StartTime.Ticks + "_" + ev.EndTime.Ticks;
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

        /// <summary>
        /// The events go into the destination's calendars, which a plain save has not loaded.
        /// </summary>
        protected override bool Transfer()
        {
            ICalendarList calendars = destDevice.CalendarManager.Calendars;
            bool res = calendars.SyncState == SyncState.Loaded || ExecuteTask(calendars.Load(null, null), 0);
            return base.Transfer() & res;
        }

        protected override IMobileItemSync Add(ICollection destList, object item)
        {
            ICalendarEvent source = (ICalendarEvent)item;
            ICalendarEvent ev = ((ICalendarEventList)destList).Add();
            IMobileAssignable assignable = ev as IMobileAssignable;
            if (assignable != null)
            {
                assignable.Assign(source);
            }
            else
            {
                ev.Title = source.Title;
                ev.Description = source.Description;
                ev.Place = source.Place;
                ev.StartTime = source.StartTime;
                ev.EndTime = source.EndTime;
                ev.Duration = source.Duration;
                ev.AllDay = source.AllDay;
                ev.Repeat = source.Repeat;
                ev.Interval = source.Interval;
                ev.RepeatUntilTime = source.RepeatUntilTime;
                ev.Notes = source.Notes;
                ev.Status = source.Status;
                ev.HasAlarm = source.HasAlarm;
                ev.Visibility = source.Visibility;
                ev.IsTransparency = source.IsTransparency;
                foreach (ICalendarReminderItem reminder in source.Reminders)
                {
                    ev.Reminders.Add(reminder.Minutes);
                }
                foreach (ICalendarAttendeeItem attendee in source.Attendees)
                {
                    ev.Attendees.Add(attendee.Name, attendee.Email);
                }
            }
            ICalendar calendar = FindDestCalendar(source.CalendarName);
            if (calendar != null)
            {
                ev.CalendarId = calendar.Id;
                ev.CalendarName = calendar.Title;
                ev.AccountName = calendar.AccountName;
                ev.AccountType = calendar.AccountType;
            }
            return ev;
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
