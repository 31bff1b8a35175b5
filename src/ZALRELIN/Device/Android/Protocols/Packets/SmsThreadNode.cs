namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One message thread: its numbers, the time of its last message (UTC milliseconds since
    /// 1970) and whether it is read.
    /// </summary>
    public class SmsThreadNode : DataSubNode
    {
        public string address;
        public long date;
        public bool read;
    }
}
