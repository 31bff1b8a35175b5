namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Called once for each answer (each page of a paged answer) to a request.
    /// </summary>
    public delegate void IQResponseEventHandler(object sender, IQResponseEventArgs e);
}
