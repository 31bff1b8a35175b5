namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// What the phone does with one sub-record of a saved record (a phone number of a contact…):
    /// None changes the one with the same id, Add stores a new one, Remove deletes it.
    /// </summary>
    public enum DataUpdateState
    {
        None,
        Add,
        Remove,
    }
}
