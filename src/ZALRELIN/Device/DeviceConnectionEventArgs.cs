using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Offered to FinalConnection handlers once a connection is connected: a handler runs its own
    /// connect inside Task and sets Status to where that left the connection.
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs(AsyncTask task, DeviceConnectionToStatus toStatus, DeviceConnectionStatus status)
        {
            Task = task;
            ToStatus = toStatus;
            Status = status;
        }

        public AsyncTask Task { get; private set; }

        public DeviceConnectionToStatus ToStatus { get; private set; }

        public DeviceConnectionStatus Status { get; set; }
    }
}
