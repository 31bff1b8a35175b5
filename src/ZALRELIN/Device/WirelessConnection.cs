using System;
using System.Net;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A link to a phone over the network (adb over TCP, Wi-Fi). Connecting waits for the phone to be
    /// ready (DoWaitReady; here at once), then leaves it Connected. Shutdown reboots the phone
    /// (DoShutdown), one reboot at a time: another is refused until the phone is connected again.
    /// Start/StopTcpListen have the phone start or stop listening for its network link.
    /// </summary>
    public abstract class WirelessConnection : DeviceConnection, IDeviceConnectionRebootPreventing
    {
        private readonly object gate = new object();
        private bool rebooting;

        protected WirelessConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode mode)
            : base(baseInfo, mode)
        {
        }

        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            return DeviceConnectPrepareStatus.Ready;
        }

        public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("BeginConnect", delegate(AsyncTask task)
            {
                Status = DeviceConnectionStatus.WaitingReady;
                return task.ExecuteTask(GetWaitReadyTask(WaitReadyState.VirtualSerialMTP, wndOwner, options, null, null))
                    && task.ExecuteTask(GetConnectTask(toStatus, wndOwner, options, null, null));
            }, completed, userState);
        }

        public override AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Connect", delegate(AsyncTask task)
            {
                if (!IsOnline)
                    return false;
                Status = DeviceConnectionStatus.Connected;
                lock (gate)
                    rebooting = false;
                return true;
            }, completed, userState);
        }

        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
        {
            Status = DeviceConnectionStatus.Online;
            return true;
        }

        public IAsyncTask Shutdown(DeviceShutdownKind kind, SyncCompletedHandler completed, object userState)
        {
            return Run("Shutdown", delegate(AsyncTask task) { return DoShutdown(task, kind); }, completed, userState);
        }

        public IAsyncTask StartTcpListen(IPEndPoint host, SyncCompletedHandler completed, object userState)
        {
            return Run("StartTcpListen", delegate(AsyncTask task) { return DoStartTcpListen(task, host); }, completed, userState);
        }

        public IAsyncTask StopTcpListen(SyncCompletedHandler completed, object userState)
        {
            return Run("StopTcpListen", delegate(AsyncTask task) { return DoStopTcpListen(task); }, completed, userState);
        }

        private static IAsyncTask Run(string name, Func<AsyncTask, bool> work, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask(name, work, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Brings the phone down as kind says; false where the link cannot.
        /// </summary>
        protected virtual bool DoShutdown(IAsyncTaskExecution task, DeviceShutdownKind kind)
        {
            return false;
        }

        protected virtual bool DoStartTcpListen(IAsyncTaskExecution task, IPEndPoint host)
        {
            return false;
        }

        protected virtual bool DoStopTcpListen(IAsyncTaskExecution task)
        {
            return false;
        }

        /// <summary>
        /// True when no reboot is under way, and then this one is recorded: until the phone is
        /// connected again another is refused.
        /// </summary>
        protected bool CheckAndRecordRebootNotPreventing(DeviceShutdownKind kind)
        {
            lock (gate)
            {
                if (rebooting)
                    return false;
                rebooting = true;
                return true;
            }
        }

        /// <summary>
        /// The phone is about to go down: from now on it counts as powered off. False keeps it up.
        /// </summary>
        protected virtual bool OnShutdowning(DeviceShutdownKind kind)
        {
            Status = DeviceConnectionStatus.Poweroff;
            return true;
        }
    }
}
