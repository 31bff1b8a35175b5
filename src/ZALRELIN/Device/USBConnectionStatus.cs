namespace ZALRELIN.Device
{
    /// <summary>
    /// Whether a device is connected at its port.
    /// </summary>
    public enum USBConnectionStatus
    {
        NoDeviceConnected = 0,
        DeviceConnected = 1,
        Unconnected = NoDeviceConnected
    }
}
