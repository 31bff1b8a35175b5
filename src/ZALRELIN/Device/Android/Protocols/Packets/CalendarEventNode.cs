namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One calendar event. dtstart and dtend are UTC milliseconds since 1970; rrule is the
    /// repeat rule, minutes the reminder before the start when hasalarm is 1.
    /// </summary>
    public class CalendarEventNode
    {
        public int id;
        public int oldid;
        public int calendarid;
        public string title;
        public string description;
        public string location;
        public long dtstart;
        public long dtend;
        public int allday;
        public string rrule;
        public string timezone;
        public int hasalarm;
        public int minutes;
    }
}
