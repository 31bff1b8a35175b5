namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Acts on the phone's current call (hangup).
    /// </summary>
    public class CallQuery : IQQuery
    {
        public CallQuery()
        {
        }

        public CallQuery(MediaAction action)
            : base("call")
        {
            this.action = action;
        }
    }
}
