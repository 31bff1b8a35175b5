namespace ZALRELIN.Device
{
    /// <summary>
    /// What is known of a phone before a device is opened on it.
    /// </summary>
    public interface IDeviceBaseInfo
    {
        string Id { get; }

        MobilePlatformID OSPlatform { get; }

        string Manufacturer { get; }

        string Model { get; }

        string PSN { get; }

        string DisplayName { get; }

        string Address { get; }
    }
}
