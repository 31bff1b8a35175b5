/*
 * COM-visible dual interfaces for tracking devices. IDeviceManagerEvents carries events for a
 * change of current device, for insertion, removal and disposal of devices, and for insertion or
 * removal of unsupported devices. IDeviceManager inherits these events and adds the device
 * collection and the current device. COM clients bind to the fixed Guids, so changing them breaks
 * those clients.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    [Guid("A70F62B8-F499-47B9-AA7E-598FC6F0F706")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDeviceManagerEvents
    {
        event EventHandler CurrentDeviceChanged;

        event DeviceListChangedEventHandler DeviceInserted;

        event DeviceListChangedEventHandler DeviceRemoved;

        event UnsupportDeviceEventHandler UnsupportDeviceInserted;

        event UnsupportDeviceEventHandler UnsupportDeviceRemoved;

        event DeviceListChangedEventHandler DeviceDisposed;

        event DeviceListChangingEventHandler DeviceDisposing;
    }

    [Guid("11A39658-33DC-40B9-8846-868B6480A280")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDeviceManager : IDeviceManagerEvents
    {
        IDeviceCollect Devices { get; }

        IMobileDevice CurrentDevice { get; }
    }
}
