namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One calendar. An add is answered with the phone's id and the desktop's id as oldid.
    /// </summary>
    public class CalendarNode
    {
        public int id;
        public int oldid;
        public string calendarname;
        public string accountname;
        public string accounttype;
        public string ca__name;
        public string owner__account;
    }
}
