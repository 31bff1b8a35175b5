/*
 * Declares a settable connection-status contract, plus small enums for device OS platforms and for
 * where a driver is preferred from or actually comes from.
 */
namespace ZALRELIN.Device.Connection
{
    interface IDeviceConnectionInner
    {
        DeviceConnectionStatus Status { get; set; }
    }

    enum DeviceOSPlatform
    {
        Unknown = 0,
        Android,
        iOS,
        Symbian,
        Windows,
        BlackBerry,
		MTK,
        Backup,
        iPod
    }

    public enum PreferredDriverLocation
    {
        Local = 0,
        Remote,
        Cloud,
        /// <summary>
        /// Min and Max alias the first and last members, so a Min-to-Max range covers Local, Remote
        /// and Cloud.
        /// </summary>
        Min = Local,
        Max = Cloud
    }

    public enum DriverLocation
    {
        Local,
        Remote
    }
}
