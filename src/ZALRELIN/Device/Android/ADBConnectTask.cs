namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The last step of connecting a phone over adb: its app is checked (DaemonManager.Start),
    /// then the command session is opened through an adb forward to the app's port. Status is
    /// where that left the connection: FinalConnect when the session is open.
    /// </summary>
    internal class ADBConnectTask : AsyncTask
    {
        private readonly AndroidDevice device;
        private readonly IAndroidDeviceConnection connection;

        public ADBConnectTask(AndroidDevice device, IAndroidDeviceConnection connection)
            : base("ADBConnect", null, null)
        {
            this.device = device;
            this.connection = connection;
            Status = connection.Status;
        }

        public DeviceConnectionStatus Status { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            if (!ExecuteTask(device.DaemonManager.Start(null, null)))
            {
                if (string.IsNullOrEmpty(ErrorText))
                    ErrorText = "The app " + device.DaemonManager.PackageName + " is not on the phone";
                return false;
            }
            if (!device.SessionMgr.ConnectUsbCommandChannel(this, connection.DeviceInfo.PSN))
            {
                ErrorText = "The app on the phone did not open a session";
                return false;
            }
            Status = DeviceConnectionStatus.FinalConnect;
            return true;
        }
    }
}
