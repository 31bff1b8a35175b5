namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The type attribute of an iq packet: the desktop asks with get or set, the phone answers with
    /// result or error.
    /// </summary>
    public enum IQPacketType
    {
        get,
        set,
        result,
        error,
    }
}
