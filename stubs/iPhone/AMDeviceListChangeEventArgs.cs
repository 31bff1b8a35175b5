// Part of the usbmuxd stand-in (DeviceListener): the device that came or went.
using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AMDeviceListChangeEventArgs : EventArgs
    {
        public AMDeviceListChangeEventArgs(AMDeviceId id)
        {
            this.Id = id;
        }

        public AMDeviceId Id { get; private set; }
    }
}
