namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The last step of connecting a phone without adb: the command session is opened to the
    /// app's port at the phone's address. Status is where that left the connection: FinalConnect
    /// when the session is open.
    /// </summary>
    internal class WiFiConnectTask : AsyncTask
    {
        private readonly AndroidDevice device;
        private readonly IAndroidDeviceConnection connection;

        public WiFiConnectTask(AndroidDevice device, IAndroidDeviceConnection connection)
            : base("WiFiConnect", null, null)
        {
            this.device = device;
            this.connection = connection;
            Status = connection.Status;
        }

        public DeviceConnectionStatus Status { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            if (!device.SessionMgr.ConnectWifiCommandChannel(this, connection.DeviceInfo.Address, connection.Port))
            {
                ErrorText = "The app on the phone did not open a session";
                return false;
            }
            Status = DeviceConnectionStatus.FinalConnect;
            return true;
        }
    }
}
