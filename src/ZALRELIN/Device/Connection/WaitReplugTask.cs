/*
 * Waits for a USB device connection to be plugged in again. It completes with success on the
 * Plugged event and with failure 20 seconds after a loss. While waiting it listens to the
 * connection's Plugged and Losted events and holds back the connection's plugged, respond, lost,
 * status and exception events. It undoes both when the wait ends.
 */
using System;

namespace ZALRELIN.Device.Connection
{
    class WaitReplugTask : AsyncTask
    {
        USBDeviceConnection connection;
        bool isLosted;
        // Timers are kept referenced so they are not collected before they fire.
        System.Collections.Generic.List<System.Threading.Timer> lostTimers = new System.Collections.Generic.List<System.Threading.Timer>();

        public WaitReplugTask(USBDeviceConnection connection)
        {
            this.connection = connection;
        }

        protected override bool OnWork(object workUserState)
        {
            var node = connection.DeviceInfo.DeviceNode;
            // If the node is already unconnected at the start, the loss is handled at once, so the
            // 20-second timer starts before the handlers are attached.
            this.isLosted = node.ConnectionStatus == USBConnectionStatus.Unconnected;
            if (this.isLosted)
                this.OnLosted(this, EventArgs.Empty);

            this.connection.Plugged += OnPlugged;
            this.connection.Losted += OnLosted;
            this.connection.BeginPreventEvents(PreventingEvents.Plugged |
                PreventingEvents.Respond | PreventingEvents.Losted | PreventingEvents.Status |
                PreventingEvents.ConnectException | PreventingEvents.ConnectionException);

            try
            {
                return this.WaitDone();
            }
            finally
            {
                this.connection.Plugged -= OnPlugged;
                this.connection.Losted -= OnLosted;
                // Handlers are removed and event prevention ends even when WaitDone throws.
                this.connection.EndPreventEvents(true);
            }
        }

        void OnLostTimeout(object state)
        {
            this.FireCompleted(false);
        }

        void OnPlugged(object sender, EventArgs e)
        {
            this.FireCompleted(true);
        }

        void OnLosted(object sender, EventArgs e)
        {
            this.isLosted = true;
            // Each loss adds another one-shot timer, so repeated losses start repeated 20-second
            // countdowns.
            this.lostTimers.Add(new System.Threading.Timer(this.OnLostTimeout, null, 20 * 1000, System.Threading.Timeout.Infinite));
        }

        public bool IsLosted { get { return this.isLosted; } }
    }
}
