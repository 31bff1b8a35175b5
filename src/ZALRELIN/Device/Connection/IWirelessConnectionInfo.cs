namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// What is known of a phone to be reached over the network, before its connection is made.
    /// </summary>
    public interface IWirelessConnectionInfo
    {
        string Id { get; }

        MobilePlatformID OSPlatform { get; }

        DeviceConnectionMode Mode { get; }

        /// <summary>
        /// Whether the connection already reaches this phone, so that another is not made.
        /// </summary>
        bool IsEqual(IDeviceConnection connection);

        IDeviceConnection CreateConnection();
    }
}
