using System;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The description of one interface of a USB device.
    /// </summary>
    public interface IUSBInterfaceDescInfo
    {
        /// <summary>
        /// The class of device the interface makes it (Android, iOS, WPD, hub), or Guid.Empty.
        /// </summary>
        Guid ClassGuid { get; }
    }
}
