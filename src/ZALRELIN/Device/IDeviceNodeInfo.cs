using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A USB device node (the phone or one of its interfaces) as the system shows it.
    /// </summary>
    public interface IDeviceNodeInfo
    {
        string Id { get; }

        string HardwareId { get; }

        int VID { get; }

        int PID { get; }

        string SerialNumber { get; }

        string Manufacturer { get; }

        string Product { get; }

        DeviceNodeStatus Status { get; }

        /// <summary>
        /// The node is present.
        /// </summary>
        bool IsAvailable { get; }

        USBConnectionStatus ConnectionStatus { get; }

        USBDeviceSpeed DeviceSpeed { get; }

        /// <summary>
        /// The ids the phone has had, the current one among them.
        /// </summary>
        ICollection<string> OldIds { get; }

        /// <summary>
        /// The node of the phone's portable-device (WPD) interface, or null.
        /// </summary>
        object WpdNode { get; }

        /// <summary>
        /// A started task that asks the system for the change.
        /// </summary>
        IAsyncTask ChangeState(DeviceNodeStateChange change);

        bool Eject(EjectDeviceOptions options);

        void Refresh();
    }
}
