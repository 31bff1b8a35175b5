using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The connection to an iPhone, over the device handle that speaks to it.
    /// </summary>
    public interface IIOSDeviceConnection : IDeviceConnection
    {
        AMDevice BaseDevice { get; }
    }
}
