namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One alarm clock; repeat holds the days of the week as bits.
    /// </summary>
    public class AlarmPacket
    {
        public int id;
        public string title;
        public int hour;
        public int minutes;
        public int repeat;
        public bool enabled;
        public bool vibrate;
        public bool snooze;
        public string ringtone;
    }
}
