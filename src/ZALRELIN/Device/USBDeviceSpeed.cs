namespace ZALRELIN.Device
{
    /// <summary>
    /// USB bus speed, numbered as the USB host reports it (0 low speed up to 3 super speed).
    /// </summary>
    public enum USBDeviceSpeed
    {
        Unknown = -1,
        Low = 0,
        Full,
        High,
        Super,
    }
}
