namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// Called when a device arrives (isArrival true) or leaves.
    /// </summary>
    public delegate void USBDeviceArrivalNotification(IEnumDevNodeInfo info, bool isArrival);
}
