namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A calendar over its record; the platform's calendar saves itself.
    /// </summary>
    public abstract class BaseCalendar<T> : DataItem<T>, ICalendarData where T : BaseCalendarRecord, new()
    {
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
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
    }
}
