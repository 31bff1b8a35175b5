namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The port the phone listens on for the bound file channel.
    /// </summary>
    public class BindPortResponse : IQResponse
    {
        public int port;
    }
}
