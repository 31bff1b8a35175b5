using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// What the phone says of itself: its properties (getprop over adb), or, for the phone the
    /// program runs on, the system's Build values. Until a load the values of the connection
    /// stand.
    /// </summary>
    internal class AndroidDeviceInfo : IDeviceInfo
    {
        private readonly AndroidDevice device;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private IDeviceBaseInfo baseInfo;
        private SyncState syncState;

        public AndroidDeviceInfo(AndroidDevice device, IDeviceBaseInfo baseInfo)
        {
            this.device = device;
            LoadBaseInfo(baseInfo);
        }

        public event SyncCompletedHandler Loaded;

        public event EventHandler Changed;

        public event BatteryNotifyEventHandler BatteryNotification;

        public string PSN
        {
            get { return baseInfo.PSN; }
        }

        public string SerialNumber
        {
            get { return Property("ro.serialno", baseInfo.PSN); }
        }

        public string Brand
        {
            get { return Property("ro.product.brand", string.Empty); }
        }

        public string Manufacturer
        {
            get { return Property("ro.product.manufacturer", baseInfo.Manufacturer); }
        }

        public string Model
        {
            get { return Property("ro.product.model", baseInfo.Model); }
        }

        public MobilePlatformID OSPlatform
        {
            get { return MobilePlatformID.Android; }
        }

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(CustomName) ? baseInfo.DisplayName : CustomName; }
        }

        public string CustomName { get; set; }

        public string Carrier
        {
            get { return Property("gsm.operator.alpha", string.Empty); }
        }

        public string PhoneNumber
        {
            get { return string.Empty; }
        }

        public string WiFiAddress
        {
            get { return Property("dhcp.wlan0.ipaddress", string.Empty); }
        }

        public string IMEI
        {
            get { return string.Empty; }
        }

        public string IMSI
        {
            get { return string.Empty; }
        }

        public string OSVersion
        {
            get { return Property("ro.build.version.release", string.Empty); }
        }

        public Version OSVersionCode
        {
            get
            {
                Version version;
                string release = OSVersion;
                return Version.TryParse(release.Contains(".") ? release : release + ".0", out version) ? version : new Version(0, 0);
            }
        }

        public string FirmwareVersion
        {
            get { return Property("ro.build.display.id", string.Empty); }
        }

        /// <summary>
        /// Not among the phone's properties.
        /// </summary>
        public Size ScreenSize
        {
            get { return Size.Empty; }
        }

        public string Language
        {
            get { return Locale.Split('-')[0]; }
        }

        public string Country
        {
            get
            {
                string[] parts = Locale.Split('-');
                return parts.Length > 1 ? parts[1] : string.Empty;
            }
        }

        public string Locale
        {
            get { return Property("persist.sys.locale", Property("ro.product.locale", string.Empty)); }
        }

        public string Bootloader
        {
            get { return Property("ro.bootloader", string.Empty); }
        }

        public string Baseband
        {
            get { return Property("gsm.version.baseband", string.Empty); }
        }

        public string BatteryLevel
        {
            get { return string.Empty; }
        }

        public string TimeZone
        {
            get { return Property("persist.sys.timezone", string.Empty); }
        }

        public BatteryStatus BatteryStatus
        {
            get { return BatteryStatus.Unknown; }
        }

        public bool HasRoot
        {
            get { return Property("ro.secure", "1") == "0"; }
        }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return new InfoDictionary(properties); }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.SyncWithTask; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }

        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
            this.baseInfo = baseInfo;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            return AsyncTask.NewTask("Load device info", delegate(AsyncTask task)
            {
                Dictionary<string, object> read = new Dictionary<string, object>();
                bool ok = true;
                if (device.Connection.IsSupportADB)
                {
                    ADBGetShellPropTask props = new ADBGetShellPropTask(baseInfo.PSN, null, null, null);
                    ok = task.ExecuteTask(props);
                    foreach (KeyValuePair<string, string> p in props.PropValues)
                        read[p.Key] = p.Value;
                }
                else if (device.Connection.IsLocalConnection)
                {
                    read["ro.product.manufacturer"] = global::Android.OS.Build.Manufacturer;
                    read["ro.product.model"] = global::Android.OS.Build.Model;
                    read["ro.build.version.sdk"] = global::Android.OS.Build.VERSION.SdkInt.ToString();
                }
                if (ok)
                {
                    lock (properties)
                    {
                        properties.Clear();
                        foreach (KeyValuePair<string, object> p in read)
                            properties[p.Key] = p.Value;
                    }
                }
                syncState = ok ? SyncState.Loaded : SyncState.Error;
                return ok;
            }, completed + OnLoaded, userState).Start(ExpectTaskState.Running);
        }

        internal void Reset()
        {
            syncState = SyncState.Initial;
            lock (properties)
                properties.Clear();
        }

        internal void MarkDirty()
        {
            syncState = SyncState.Dirty;
        }

        private void OnLoaded(object sender, SyncCompletedEventArgs e)
        {
            SyncCompletedHandler loaded = Loaded;
            if (loaded != null)
                loaded(this, e);
            EventHandler changed = Changed;
            if (e.IsSuccessCompleted && changed != null)
                changed(this, EventArgs.Empty);
        }

        private string Property(string name, string defaultValue)
        {
            object value;
            lock (properties)
                return properties.TryGetValue(name, out value) && !string.IsNullOrEmpty((string)value) ? (string)value : defaultValue;
        }

        /// <summary>
        /// The properties as read, by name.
        /// </summary>
        private class InfoDictionary : IDeviceInfoDictionary
        {
            private readonly Dictionary<string, object> values;

            public InfoDictionary(Dictionary<string, object> values)
            {
                lock (values)
                    this.values = new Dictionary<string, object>(values);
            }

            public ICollection Keys
            {
                get { return values.Keys; }
            }

            public ICollection Values
            {
                get { return values.Values; }
            }

            public int Count
            {
                get { return values.Count; }
            }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                get { return values; }
            }

            public object this[string key]
            {
                get { return values[key]; }
            }

            public IDictionaryEnumerator GetEnumerator()
            {
                return values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return values.GetEnumerator();
            }

            public bool ContainsKey(string key)
            {
                return values.ContainsKey(key);
            }

            public bool ContainsValue(object value)
            {
                return values.ContainsValue(value);
            }

            public bool TryGetValue(string key, out object value)
            {
                return values.TryGetValue(key, out value);
            }

            public void CopyTo(Array array, int index)
            {
                ((ICollection)values).CopyTo(array, index);
            }
        }
    }
}
