/*
 * Base for connections that need no preparation: the prepare check reports finished at once, and
 * connecting wraps the subclass's DoConnect in an AsyncTask with the caller's completion handler
 * and user state.
 */
namespace ZALRELIN.Device.Connection
{
    public
    abstract class VirtualDeviceConnection : DeviceConnection
    {
        public
        VirtualDeviceConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode mode) : base(baseInfo, mode)
        {
        }

        public override
        DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // Reports readiness immediately, so callers can go straight to the begin-connect task.
            return DeviceConnectPrepareStatus.Finish;
        }

        public override
        AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, System.IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            // The lambda captures the connect arguments directly, so its own state parameter goes
            // unused.
            return new AsyncTask((task, state) =>
            {
                return DoConnect(task, toStatus, wndOwner, options);
            }, null, completed, userState);
        }

        /// <summary>
        /// Subclasses do the actual connect here; the returned bool is the task lambda's result.
        /// </summary>
        protected abstract
        bool DoConnect(IAsyncTaskExecution task,
            DeviceConnectionToStatus toStatus,
            System.IntPtr wndOwner,
            ConnectionOptions options);
    }
}
