namespace ZALRELIN.Device
{
    /// <summary>
    /// A phone that is connected but no device can be opened on; only its connection is known.
    /// </summary>
    public delegate void UnsupportDeviceEventHandler(IDeviceConnection connection);
}
