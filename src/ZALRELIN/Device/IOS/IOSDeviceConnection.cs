using System;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone on the USB bus, seen through its AMDevice: ready while the phone is attached, and
    /// connected once it trusts this computer (a pair record it validates, or a new pairing).
    /// </summary>
    public class IOSDeviceConnection : VirtualDeviceConnection, IIOSDeviceConnection
    {
        private readonly AMDevice device;

        public IOSDeviceConnection(AMDevice device)
            : base(new DeviceBaseInfo(device.PSN, device.PSN, device.Info.DisplayName, "Apple", "Apple", device.Info.ProductType, MobilePlatformID.iOS, null, null, false), DeviceConnectionMode.IO)
        {
            this.device = device;
        }

        public AMDevice BaseDevice
        {
            get { return this.device; }
        }

        public override AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Connect", delegate(AsyncTask task) { return DoConnect(task, toStatus, wndOwner, options); }, completed, userState);
        }

        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
        {
            if (!this.device.IsArrived)
                return false;
            Status = DeviceConnectionStatus.Online;
            return true;
        }

        protected override bool DoConnect(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
        {
            if (!DoWaitReady(task, WaitReadyState.Online, wndOwner, options))
                return false;
            if (this.device.ValidatePair() != LockdownErrorCode.Success && this.device.Pair() != LockdownErrorCode.Success)
                return false;
            // The iOS device needs nothing more than the pairing, so a final connect ends here too.
            Status = toStatus == DeviceConnectionToStatus.FinalConnect ? DeviceConnectionStatus.FinalConnect : DeviceConnectionStatus.Connected;
            return true;
        }
    }
}
