namespace ZALRELIN.Device
{
    public interface IUSBDeviceConnection : IDeviceConnection, IDeviceConnectionEventsPreventing
    {
        new IUSBDeviceBaseInfo DeviceInfo { get; }
    }
}
