namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One call log entry. time is UTC milliseconds since 1970, duration milliseconds.
    /// </summary>
    public class CallLogNode
    {
        public int id;
        public string number;
        public string name;
        public long time;
        public long duration;
        public CallLogType type;
        public int contactid;
    }
}
