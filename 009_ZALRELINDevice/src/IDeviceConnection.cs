namespace ZALRELIN.Device
{
    /// <summary>
    /// The link to one phone (USB, adb, Wi-Fi, iCloud...), which a device is opened over.
    /// </summary>
    public interface IDeviceConnection
    {
        IDeviceBaseInfo DeviceInfo { get; }

        bool IsOnline { get; }
    }
}
