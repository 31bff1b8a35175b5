using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iCloud calendar, known to the service by its guid, with the events loaded into it.
    /// </summary>
    class Calendar : DataItem<Calendar.CalendarRecord>
    {
        private readonly List<CalendarEvent> events = new List<CalendarEvent>();

        public Calendar(int id, string title, string guid)
        {
            Record.id = id;
            Record.title = title;
            Record.guid = guid;
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Guid
        {
            get { return Record.guid; }
        }

        public List<CalendarEvent> Events
        {
            get { return events; }
        }

        public void AddEvent(CalendarEvent calendarEvent)
        {
            if (!events.Contains(calendarEvent))
            {
                events.Add(calendarEvent);
            }
        }

        public class CalendarRecord : DataRecord
        {
            public int id;
            public string title;
            public string guid;
        }
    }
}
