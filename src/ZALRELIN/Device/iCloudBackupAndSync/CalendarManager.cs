namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The iCloud calendars of a device and their events; DBSize is the size of the data the last
    /// load read.
    /// </summary>
    class CalendarManager : IMobileResManager
    {
        private readonly iCloudBackupAndSyncDevice device;
        private readonly CalendarList calendars = new CalendarList();
        private readonly CalendarEventList events = new CalendarEventList();

        public CalendarManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        public CalendarList Calendars
        {
            get { return calendars; }
        }

        public CalendarEventList Events
        {
            get { return events; }
        }

        public long DBSize { get; set; }

        /// <summary>
        /// Calendars are numbered from 1 in the order they are added.
        /// </summary>
        internal class CalendarList : DataItemList<Calendar, Calendar>
        {
            public Calendar Add(string title, string guid)
            {
                Calendar calendar = new Calendar(Count + 1, title, guid);
                Add(calendar);
                return calendar;
            }

            public Calendar FindByGuid(string guid)
            {
                foreach (Calendar calendar in this)
                {
                    if (calendar.Guid == guid)
                    {
                        return calendar;
                    }
                }
                return null;
            }
        }

        internal class CalendarEventList : DataItemList<CalendarEvent, CalendarEvent>
        {
            /// <summary>
            /// Events are numbered from 1 in the order they are added.
            /// </summary>
            public CalendarEvent Add(string etag, string guid)
            {
                CalendarEvent calendarEvent = new CalendarEvent(Count + 1, etag, guid);
                Add(calendarEvent);
                return calendarEvent;
            }

            public CalendarEvent FindByEtag(string etag)
            {
                foreach (CalendarEvent calendarEvent in this)
                {
                    if (calendarEvent.Etag == etag)
                    {
                        return calendarEvent;
                    }
                }
                return null;
            }

            public CalendarEvent FindByGuid(string guid)
            {
                foreach (CalendarEvent calendarEvent in this)
                {
                    if (calendarEvent.Guid == guid)
                    {
                        return calendarEvent;
                    }
                }
                return null;
            }
        }
    }
}
