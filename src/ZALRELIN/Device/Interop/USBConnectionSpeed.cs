namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The speed a USB device runs at.
    /// </summary>
    public enum USBConnectionSpeed
    {
    }
}
