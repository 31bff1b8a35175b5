using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// What is known of a USB phone: its device node and the interface its connection expects on
    /// it (adb for an Android phone).
    /// </summary>
    public interface IUSBDeviceBaseInfo : IDeviceBaseInfo
    {
        IDeviceNodeInfo DeviceNode { get; }

        string Brand { get; }

        Version OSVersion { get; }

        DeviceWorkingMode WorkingMode { get; }

        DeviceDriverInstallState DriverInstallState { get; set; }

        /// <summary>
        /// Maker and product as the phone names itself over USB.
        /// </summary>
        string OriginalManufacturer { get; }

        string OriginalProduct { get; }

        /// <summary>
        /// Status of the expected interface; UnknownDevice when there is none.
        /// </summary>
        DeviceNodeStatus ExpectInterfaceStatus { get; }

        /// <summary>
        /// The node of the expected interface, or null.
        /// </summary>
        IDeviceNodeInfo FindExpectInterface();

        bool ContainsExpertInterface();

        /// <summary>
        /// Reads again what may change when the phone is plugged again.
        /// </summary>
        void Refresh();
    }
}
