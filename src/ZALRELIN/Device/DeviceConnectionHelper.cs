namespace ZALRELIN.Device
{
    public static class DeviceConnectionHelper
    {
        /// <summary>
        /// True when the device has every one of the capabilities.
        /// </summary>
        public static bool IsCompatible(IMobileDevice device, DeviceCapacitabilities capacitabilities)
        {
            return (device.Capacitabilities & capacitabilities) == capacitabilities;
        }

        public static IAsyncTask BeginConnect(this IDeviceConnection connection, DeviceConnectionToStatus toStatus, System.IntPtr wndOwner, ConnectionOptions options)
        {
            return connection.BeginConnect(toStatus, wndOwner, options, null, null);
        }

        /// <summary>
        /// Keeps the device's connection awake until the handle is disposed; null when the device
        /// has no keep-alive.
        /// </summary>
        public static IMobileKeepAlive BeginKeepAlive(IMobileDevice device)
        {
            IMobileKeepAliveMode mode = device as IMobileKeepAliveMode;
            return mode != null && mode.KeepAliveManager != null ? mode.KeepAliveManager.Begin() : null;
        }
    }
}
