namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One calendar: its name (title) and the account that holds it.
    /// </summary>
    public class BaseCalendarRecord : DataRecord
    {
        public int id;
        public string title;
        public string accountName;
        public string accountType;
    }
}
