using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A reminder: an event of the phone's reminder calendar, due at its start, its alarm the
    /// minutes given as EarlyTime before. What an event does not hold (completion, priority, the
    /// finer repeat) is kept here only.
    /// </summary>
    internal class Reminder : CalendarEvent, IReminder
    {
        private DateTime addedTime = DateTime.Now;
        private int repeatCount;

        internal Reminder(CalendarManager calendars, int calendarId, string title, DateTime dueTime)
            : base(calendars)
        {
            CalendarId = calendarId;
            Title = title;
            DueTime = dueTime;
        }

        internal Reminder(CalendarManager calendars, CalendarEventNode node)
            : base(calendars, node)
        {
        }

        public DateTime AddedTime
        {
            get { return addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return addedTime; }
        }

        public DateTime DueTime
        {
            get { return StartTime; }
            set { StartTime = EndTime = value; }
        }

        public DateTime CompletionTime { get; set; }

        ReminderRepeatType IReminder.Repeat
        {
            get
            {
                switch (Repeat)
                {
                    case CalendarEventRepeatType.EveryDay:
                        return ReminderRepeatType.Daily;
                    case CalendarEventRepeatType.EveryWeek:
                    case CalendarEventRepeatType.EveryTwoWeeks:
                    case CalendarEventRepeatType.EveryWorkingDay:
                        return ReminderRepeatType.Weekly;
                    case CalendarEventRepeatType.EveryMonth:
                    case CalendarEventRepeatType.EveryMonthWeeks:
                        return ReminderRepeatType.Monthly;
                    case CalendarEventRepeatType.EveryYear:
                        return ReminderRepeatType.Yearly;
                }
                return ReminderRepeatType.Never;
            }
            set
            {
                CalendarEventRepeatType[] repeats = { CalendarEventRepeatType.None, CalendarEventRepeatType.EveryDay, CalendarEventRepeatType.EveryWeek, CalendarEventRepeatType.EveryMonth, CalendarEventRepeatType.EveryYear };
                Repeat = repeats[(int)value];
            }
        }

        public int RepeatInterval
        {
            get { return Interval; }
            set { Interval = value; }
        }

        int IReminder.RepeatCount
        {
            get { return repeatCount; }
            set { repeatCount = value; }
        }

        public int[] RepeatDays { get; set; }

        public ReminderRepeatWeekOfMonth RepeatWeekOfMonth { get; set; }

        public DayOfWeek RepeatWeekDay { get; set; }

        public DateTime EndRepeatTime
        {
            get { return RepeatUntilTime; }
            set { RepeatUntilTime = value; }
        }

        public ReminderPriorityLevel Priority { get; set; }

        /// <summary>
        /// The name of the reminder calendar.
        /// </summary>
        public string List
        {
            get { return CalendarName; }
            set { CalendarName = value; }
        }

        public string LocationTitle { get; set; }

        public string Location
        {
            get { return Place; }
            set { Place = value; }
        }

        /// <summary>
        /// Minutes before it is due that its alarm rings; 0 when it has none.
        /// </summary>
        public long EarlyTime
        {
            get { return Reminders.Count > 0 ? ((System.Collections.Generic.List<ICalendarReminderItem>)Reminders)[0].Minutes : 0; }
            set
            {
                Reminders.Clear();
                Reminders.Add(value);
            }
        }
    }
}
