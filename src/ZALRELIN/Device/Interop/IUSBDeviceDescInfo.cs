using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The description of a USB device: its ids, descriptor values and where it is plugged in.
    /// </summary>
    public interface IUSBDeviceDescInfo
    {
        string Id { get; }

        string Name { get; }

        SafeHandle Handle { get; }

        string SerialNumber { get; }

        string Manufacturer { get; }

        string Product { get; }

        USBConnectionSpeed Speed { get; }

        int IdVendor { get; }

        int IdProduct { get; }

        int BCDDevice { get; }

        int DeviceClass { get; }

        int DeviceSubClass { get; }

        int DeviceProtocol { get; }

        int PortNum { get; }

        string ClientClass { get; }

        Guid ClassGuid { get; }
    }
}
