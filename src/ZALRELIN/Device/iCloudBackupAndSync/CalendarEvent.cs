using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An event of an iCloud calendar. Etag and Guid are the service's; pGuid is the guid of its
    /// calendar. Reminders are the alarms, in minutes before the start (negative: after it).
    /// </summary>
    class CalendarEvent : DataItem<CalendarEvent.EventRecord>
    {
        public CalendarEvent(int id, string etag, string guid)
        {
            Record.id = id;
            Record.etag = etag;
            Record.guid = guid;
        }

        public int Id { get { return Record.id; } }
        public string Etag { get { return Record.etag; } }
        public string Guid { get { return Record.guid; } set { Record.guid = value; } }
        public string pGuid { get { return Record.pGuid; } set { Record.pGuid = value; } }
        public int CalendarId { get { return Record.calendarId; } set { Record.calendarId = value; } }
        public string CalendarName { get { return Record.calendarName; } set { Record.calendarName = value; } }
        public string Title { get { return Record.title; } set { Record.title = value; } }
        public string Place { get { return Record.place; } set { Record.place = value; } }
        public string Description { get { return Record.description; } set { Record.description = value; } }
        public string Notes { get { return Record.notes; } set { Record.notes = value; } }
        public bool AllDay { get { return Record.allDay; } set { Record.allDay = value; } }
        public DateTime StartTime { get { return Record.startTime; } set { Record.startTime = value; } }
        public DateTime EndTime { get { return Record.endTime; } set { Record.endTime = value; } }
        public TimeSpan Duration { get { return Record.duration; } set { Record.duration = value; } }
        public bool HasAlarm { get { return Record.hasAlarm; } set { Record.hasAlarm = value; } }
        public List<int> Reminders { get { return Record.reminders; } }
        public CalendarEventRepeatType Repeat { get { return Record.repeat; } set { Record.repeat = value; } }
        public int Interval { get { return Record.interval; } set { Record.interval = value; } }
        public int RepeatCount { get { return Record.repeatCount; } set { Record.repeatCount = value; } }
        public DateTime RepeatUntilTime { get { return Record.repeatUntilTime; } set { Record.repeatUntilTime = value; } }
        public DateTime OriginDate { get { return Record.originDate; } set { Record.originDate = value; } }
        public CalendarEventInviteStatus InviteStatus { get { return Record.inviteStatus; } set { Record.inviteStatus = value; } }

        public class EventRecord : DataRecord
        {
            public int id;
            public string etag;
            public string guid;
            public string pGuid;
            public int calendarId;
            public string calendarName;
            public string title;
            public string place;
            public string description;
            public string notes;
            public bool allDay;
            public DateTime startTime = DateTime.MinValue;
            public DateTime endTime;
            public TimeSpan duration;
            public bool hasAlarm;
            public List<int> reminders = new List<int>();
            public CalendarEventRepeatType repeat;
            public int interval;
            public int repeatCount;
            public DateTime repeatUntilTime;
            public DateTime originDate;
            public CalendarEventInviteStatus inviteStatus;

            public override object Clone()
            {
                EventRecord copy = (EventRecord)base.Clone();
                copy.reminders = new List<int>(reminders);
                return copy;
            }
        }
    }
}
