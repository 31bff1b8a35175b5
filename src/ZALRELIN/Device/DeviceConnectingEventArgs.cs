using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// How a connect ended: the connect task, the status it left and whether it was cancelled.
    /// </summary>
    public class DeviceConnectingEventArgs : EventArgs
    {
        public DeviceConnectingEventArgs(AsyncTask task, DeviceConnectionStatus status, bool cancelled)
        {
            Task = task;
            Status = status;
            Cancelled = cancelled;
        }

        public AsyncTask Task { get; private set; }

        public DeviceConnectionStatus Status { get; private set; }

        public bool Cancelled { get; private set; }
    }
}
