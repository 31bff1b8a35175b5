using System;
using System.Drawing;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's details, read from its lockdown values when asked for; what the phone does not
    /// tell reads as null.
    /// </summary>
    public class IOSDeviceInfo : IDeviceInfo
    {
        private readonly AMDevice device;

        public IOSDeviceInfo(AMDevice device)
        {
            this.device = device;
        }

        public event SyncCompletedHandler Loaded;
        public event EventHandler Changed;
        public event BatteryNotifyEventHandler BatteryNotification;

        public string SerialNumber { get { return this.device.Info.SerialNumber; } }
        public string Brand { get { return "Apple"; } }
        public string Manufacturer { get { return "Apple"; } }
        public string Model { get { return this.device.Info.ProductType; } }
        public MobilePlatformID OSPlatform { get { return MobilePlatformID.iOS; } }
        public string DisplayName { get { return this.device.Info.DisplayName; } }
        public string Carrier { get { return null; } }
        public string PhoneNumber { get { return this.Value(null, "PhoneNumber"); } }
        public string WiFiAddress { get { return this.Value(null, "WiFiAddress"); } }
        public string IMEI { get { return this.device.Info.IMEI; } }
        public string IMSI { get { return this.Value(null, "InternationalMobileSubscriberIdentity"); } }
        public string OSVersion { get { return this.device.Info.ProductVersion.ToString(); } }
        public Version OSVersionCode { get { return this.device.Info.ProductVersion; } }
        public string FirmwareVersion { get { return this.device.Info.BuildVersion; } }
        public Size ScreenSize { get { return Size.Empty; } }
        public string Language { get { return this.Value("com.apple.international", "Language"); } }
        public string Country { get { return null; } }
        public string Locale { get { return this.Value("com.apple.international", "Locale"); } }
        public string Bootloader { get { return null; } }
        public string Baseband { get { return this.Value(null, "BasebandVersion"); } }
        public string BatteryLevel { get { return this.Value("com.apple.mobile.battery", "BatteryCurrentCapacity"); } }
        public string TimeZone { get { return this.Value(null, "TimeZone"); } }
        public BatteryStatus BatteryStatus { get { return BatteryStatus.Unknown; } }
        public bool HasRoot { get { return false; } }
        public IDeviceInfoDictionary DeviceInfoDict { get { return null; } }

        /// <summary>
        /// The phone's name; setting it renames the phone.
        /// </summary>
        public string CustomName
        {
            get { return this.device.Info.DeviceName; }
            set
            {
                this.device.SetValue(null, "DeviceName", value);
                EventHandler changed = this.Changed;
                if (changed != null)
                {
                    changed(this, EventArgs.Empty);
                }
            }
        }

        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
        public SyncState SyncState { get { return this.device.IsArrived ? SyncState.Loaded : SyncState.Initial; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// The values are read when asked for, so loading only tells whether the phone answers.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask((t, state) => this.device.Info.UDID != null, null, completed, userState);
            task.Completed += (sender, e) =>
            {
                SyncCompletedHandler loaded = this.Loaded;
                if (loaded != null)
                {
                    loaded(this, e);
                }
            };
            task.Start();
            return task;
        }

        private string Value(string domain, string key)
        {
            object value;
            return this.device.GetValue(domain, key, out value) == LockdownErrorCode.Success ? Convert.ToString(value) : null;
        }
    }
}
