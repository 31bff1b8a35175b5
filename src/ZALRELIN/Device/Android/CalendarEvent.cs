using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A calendar event of the phone. The phone keeps its calendar, title, description, place,
    /// times, whether it is all day, its repeat rule (rrule: FREQ=DAILY|WEEKLY|MONTHLY|YEARLY,
    /// INTERVAL, UNTIL) and one reminder (minutes before the start); the rest is kept here only.
    /// An event of a calendar that is new moves to the calendar's real id when the calendar is
    /// added (Calendar).
    /// </summary>
    internal class CalendarEvent : DataItem<CalendarEvent.EventRecord>, ICalendarEvent
    {
        private readonly CalendarManager owner;
        private readonly ReminderItemList reminders = new ReminderItemList();
        private readonly AttendeeList attendees = new AttendeeList();

        internal CalendarEvent(CalendarManager owner)
        {
            this.owner = owner;
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        internal CalendarEvent(CalendarManager owner, CalendarEventNode node)
        {
            this.owner = owner;
            Record.id = node.id;
            Record.calendarId = node.calendarid;
            Record.title = node.title;
            Record.description = node.description;
            Record.place = node.location;
            Record.startTime = AndroidUtils.UTCToDateTime(node.dtstart);
            Record.endTime = AndroidUtils.UTCToDateTime(node.dtend);
            Record.allDay = node.allday != 0;
            Record.timeZone = node.timezone;
            FromRule(node.rrule);
            if (node.hasalarm != 0)
                reminders.Add(node.minutes);
            IsRealCalendarID = true;
        }

        /// <summary>
        /// The calendar id is the phone's (not that of a calendar still to be added).
        /// </summary>
        public bool IsRealCalendarID { get; set; }

        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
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

        public string SyncId
        {
            get { return Record.syncId; }
            set { Record.syncId = value; }
        }

        public string Description
        {
            get { return Record.description; }
            set { Record.description = value; }
        }

        public string Place
        {
            get { return Record.place; }
            set { Record.place = value; }
        }

        public DateTime StartTime
        {
            get { return Record.startTime; }
            set { Record.startTime = value; }
        }

        public DateTime EndTime
        {
            get { return Record.endTime; }
            set { Record.endTime = value; }
        }

        public CalendarEventRepeatType Repeat
        {
            get { return Record.repeat; }
            set { Record.repeat = value; }
        }

        public int Interval
        {
            get { return Record.interval; }
            set { Record.interval = value; }
        }

        public DateTime RepeatUntilTime
        {
            get { return Record.repeatUntil; }
            set { Record.repeatUntil = value; }
        }

        public string Notes
        {
            get { return Record.notes; }
            set { Record.notes = value; }
        }

        public int CalendarId
        {
            get { return Record.calendarId; }
            set { Record.calendarId = value; }
        }

        public string CalendarName
        {
            get
            {
                ICalendar calendar = owner.Calendars.Find(CalendarId);
                return calendar != null ? calendar.Title : Record.calendarName;
            }
            set { Record.calendarName = value; }
        }

        public CalendarEventStatus Status
        {
            get { return Record.status; }
            set { Record.status = value; }
        }

        public bool HasAlarm
        {
            get { return reminders.Count > 0; }
            set
            {
                if (!value)
                    reminders.Clear();
                else if (reminders.Count == 0)
                    reminders.Add(0);
            }
        }

        public CalendarEventVisibility Visibility
        {
            get { return Record.visibility; }
            set { Record.visibility = value; }
        }

        public TimeSpan Duration
        {
            get { return EndTime - StartTime; }
            set { EndTime = StartTime + value; }
        }

        public bool AllDay
        {
            get { return Record.allDay; }
            set { Record.allDay = value; }
        }

        public CalendarEventTransparency IsTransparency
        {
            get { return Record.transparency; }
            set { Record.transparency = value; }
        }

        public int OriginID
        {
            get { return 0; }
        }

        public DateTime OriginDate
        {
            get { return DateTime.MinValue; }
        }

        public int RepeatCount
        {
            get { return 0; }
        }

        public CalendarEventInviteStatus InviteStatus
        {
            get { return CalendarEventInviteStatus.None; }
        }

        public ICalendarReminderList Reminders
        {
            get { return reminders; }
        }

        public ICalendarAttendeeList Attendees
        {
            get { return attendees; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(owner.Session);
            return task;
        }

        /// <summary>
        /// Null for an unchanged event. The request is made as it is sent, so an event waiting
        /// for its calendar to be added goes with the calendar's real id.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            if (ItemState != DataItemState.Added && ItemState != DataItemState.Modified && ItemState != DataItemState.Deleted)
                return null;
            return new DataItemDelayIQQueryTask(this, GetSaveQuery, ItemState == DataItemState.Added ? OnAdded : (IQResponseEventHandler)null, completed, userState);
        }

        private IQPacket GetSaveQuery(IDataItem item)
        {
            MediaAction action = ItemState == DataItemState.Added ? MediaAction.add : ItemState == DataItemState.Deleted ? MediaAction.remove : MediaAction.update;
            return new IQPacket(IQPacketType.set, new CalendarEventQuery(action, ToNode()));
        }

        private void OnAdded(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
                return;
            CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();
            if (response.items != null && response.items.Length > 0 && response.items[0].id != 0)
                Record.id = response.items[0].id;
            AcceptChanges();
        }

        private CalendarEventNode ToNode()
        {
            CalendarEventNode node = new CalendarEventNode { id = Id, calendarid = CalendarId };
            if (ItemState == DataItemState.Deleted)
                return node;
            node.title = Title;
            node.description = Description;
            node.location = Place;
            node.dtstart = AndroidUtils.DateTimeToUTC(StartTime);
            node.dtend = AndroidUtils.DateTimeToUTC(EndTime);
            node.allday = AllDay ? 1 : 0;
            node.timezone = Record.timeZone;
            node.rrule = ToRule();
            if (reminders.Count > 0)
            {
                node.hasalarm = 1;
                node.minutes = (int)reminders[0].Minutes;
            }
            return node;
        }

        private string ToRule()
        {
            string freq;
            int interval = Math.Max(1, Interval);
            switch (Repeat)
            {
                case CalendarEventRepeatType.EveryDay:
                    freq = "DAILY";
                    break;
                case CalendarEventRepeatType.EveryWorkingDay:
                    freq = "WEEKLY;BYDAY=MO,TU,WE,TH,FR";
                    break;
                case CalendarEventRepeatType.EveryWeek:
                    freq = "WEEKLY";
                    break;
                case CalendarEventRepeatType.EveryTwoWeeks:
                    freq = "WEEKLY";
                    interval = 2;
                    break;
                case CalendarEventRepeatType.EveryMonth:
                case CalendarEventRepeatType.EveryMonthWeeks:
                    freq = "MONTHLY";
                    break;
                case CalendarEventRepeatType.EveryYear:
                    freq = "YEARLY";
                    break;
                default:
                    return null;
            }
            string rule = "FREQ=" + freq + (interval > 1 ? ";INTERVAL=" + interval : string.Empty);
            if (RepeatUntilTime > DateTime.MinValue)
                rule += ";UNTIL=" + RepeatUntilTime.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'");
            return rule;
        }

        private void FromRule(string rule)
        {
            if (string.IsNullOrEmpty(rule))
                return;
            Dictionary<string, string> parts = new Dictionary<string, string>();
            foreach (string part in rule.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                    parts[part.Substring(0, equals).ToUpperInvariant()] = part.Substring(equals + 1);
            }
            string value;
            int interval;
            Record.interval = parts.TryGetValue("INTERVAL", out value) && int.TryParse(value, out interval) ? interval : 1;
            parts.TryGetValue("FREQ", out value);
            switch (value)
            {
                case "DAILY":
                    Record.repeat = CalendarEventRepeatType.EveryDay;
                    break;
                case "WEEKLY":
                    Record.repeat = parts.ContainsKey("BYDAY") ? CalendarEventRepeatType.EveryWorkingDay : Record.interval == 2 ? CalendarEventRepeatType.EveryTwoWeeks : CalendarEventRepeatType.EveryWeek;
                    break;
                case "MONTHLY":
                    Record.repeat = CalendarEventRepeatType.EveryMonth;
                    break;
                case "YEARLY":
                    Record.repeat = CalendarEventRepeatType.EveryYear;
                    break;
            }
            DateTime until;
            if (parts.TryGetValue("UNTIL", out value) && DateTime.TryParseExact(value, "yyyyMMdd'T'HHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal, out until))
                Record.repeatUntil = until.ToLocalTime();
        }

        internal class EventRecord : DataRecord
        {
            public int id;
            public int calendarId;
            public string calendarName;
            public string title;
            public string description;
            public string place;
            public string notes;
            public string syncId;
            public string accountName;
            public string accountType;
            public string timeZone;
            public DateTime startTime;
            public DateTime endTime;
            public DateTime repeatUntil;
            public bool allDay;
            public int interval;
            public CalendarEventRepeatType repeat;
            public CalendarEventStatus status;
            public CalendarEventVisibility visibility;
            public CalendarEventTransparency transparency;
        }

        /// <summary>
        /// The reminders of an event: minutes before its start.
        /// </summary>
        private class ReminderItemList : List<ICalendarReminderItem>, ICalendarReminderList
        {
            public ICalendarReminderItem Add(long minutes)
            {
                ReminderItem item = new ReminderItem(Count + 1, minutes);
                Add(item);
                return item;
            }
        }

        private class ReminderItem : DataItem<ReminderItem.MinutesRecord>, ICalendarReminderItem
        {
            public ReminderItem(int id, long minutes)
            {
                Record.id = id;
                Record.minutes = minutes;
            }

            public int Id
            {
                get { return Record.id; }
            }

            public long Minutes
            {
                get { return Record.minutes; }
                set { Record.minutes = value; }
            }

            public class MinutesRecord : DataRecord
            {
                public int id;
                public long minutes;
            }
        }

        /// <summary>
        /// The people invited to an event; the phone keeps none.
        /// </summary>
        private class AttendeeList : List<ICalendarAttendeeItem>, ICalendarAttendeeList
        {
            public ICalendarAttendeeItem Add(string name, string email)
            {
                AttendeeItem item = new AttendeeItem(Count + 1, name, email);
                Add(item);
                return item;
            }

            public ICalendarAttendeeItem Find(int id)
            {
                return base.Find(a => a.Id == id);
            }
        }

        private class AttendeeItem : DataItem<AttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
        {
            public AttendeeItem(int id, string name, string email)
            {
                Record.id = id;
                Record.name = name;
                Record.email = email;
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

            public string Email
            {
                get { return Record.email; }
                set { Record.email = value; }
            }

            public class AttendeeRecord : DataRecord
            {
                public int id;
                public string name;
                public string email;
            }
        }
    }
}
