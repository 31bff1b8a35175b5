namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Called with each packet a session sends ("&gt; " before it) or receives ("&lt; ").
    /// </summary>
    public delegate void PacketLogHandler(object sender, string packet);
}
