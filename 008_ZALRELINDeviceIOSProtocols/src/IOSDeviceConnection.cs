using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone on the USB bus, seen through its AMDevice; online while the phone is attached.
    /// </summary>
    public class IOSDeviceConnection : IIOSDeviceConnection
    {
        private readonly AMDevice device;
        private readonly DeviceBaseInfo info;

        public IOSDeviceConnection(AMDevice device)
        {
            this.device = device;
            this.info = new DeviceBaseInfo(device.PSN, device.PSN, device.Info.DisplayName, "Apple", "Apple", device.Info.ProductType, MobilePlatformID.iOS, null, null, false);
        }

        public AMDevice BaseDevice
        {
            get { return this.device; }
        }

        public DeviceBaseInfo DeviceInfo
        {
            get { return this.info; }
        }

        IDeviceBaseInfo IDeviceConnection.DeviceInfo
        {
            get { return this.info; }
        }

        public bool IsOnline
        {
            get { return this.device.IsArrived; }
        }
    }
}
