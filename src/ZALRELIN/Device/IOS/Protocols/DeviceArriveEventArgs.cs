using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Tells that the device came or went; the handler reads AMDevice.IsArrived to know which.
    /// </summary>
    public class DeviceArriveEventArgs : EventArgs
    {
        public DeviceArriveEventArgs(AMDevice device)
        {
            this.Device = device;
        }

        public AMDevice Device { get; private set; }
    }
}
