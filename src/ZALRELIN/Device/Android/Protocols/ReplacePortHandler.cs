namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Called when a channel is to move to another port of the phone, before it connects there,
    /// so that the port can be forwarded.
    /// </summary>
    public delegate void ReplacePortHandler(object sender, int newPort);
}
