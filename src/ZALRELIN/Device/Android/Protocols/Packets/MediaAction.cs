namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The action attribute of a query: what the phone is asked to do with the records in it.
    /// </summary>
    public enum MediaAction
    {
        none,
        add,
        update,
        remove,
        sync,
        batch,
        hangup,
    }
}
