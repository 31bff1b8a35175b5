using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The link to one phone (USB, adb, Wi-Fi, iCloud...), which a device is opened over.
    /// </summary>
    public interface IDeviceConnection
    {
        IDeviceBaseInfo DeviceInfo { get; }

        bool IsOnline { get; }

        bool IsConnecting { get; }

        DeviceConnectionMode Mode { get; }

        DeviceConnectionStatus Status { get; }

        /// <summary>
        /// Bytes a second the link reads and writes, for time estimates.
        /// </summary>
        double ReadTransferRate { get; }

        double WriteTransferRate { get; }

        /// <summary>
        /// The phone has gone.
        /// </summary>
        event EventHandler Losted;

        event EventHandler DisConnected;

        /// <summary>
        /// Raised inside every connect that succeeded, for the device opened over the connection
        /// to finish it (DeviceConnectionEventArgs).
        /// </summary>
        event EventHandler<DeviceConnectionEventArgs> FinalConnection;

        IAsyncTask BeginConnect(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState);

        IAsyncTask DisConnect(SyncCompletedHandler completed, object userState);
    }
}
