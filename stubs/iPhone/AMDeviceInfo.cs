// Stand-in for what the host reads of an iPhone through lockdown: each property asks the phone
// for its value when read; what cannot be read (no device, no pairing) reads as empty.
using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AMDeviceInfo
    {
        private readonly AMDevice device;

        public AMDeviceInfo(AMDevice device)
        {
            this.device = device;
        }

        public string UDID
        {
            get { return this.GetString("UniqueDeviceID"); }
        }

        public string DeviceName
        {
            get { return this.GetString("DeviceName"); }
        }

        public string DisplayName
        {
            get { return this.DeviceName; }
        }

        public string ProductType
        {
            get { return this.GetString("ProductType"); }
        }

        public string BuildVersion
        {
            get { return this.GetString("BuildVersion"); }
        }

        public string Model
        {
            get { return this.GetString("ModelNumber"); }
        }

        public string SerialNumber
        {
            get { return this.GetString("SerialNumber"); }
        }

        public string IMEI
        {
            get { return this.GetString("InternationalMobileEquipmentIdentity"); }
        }

        public string MEID
        {
            get { return this.GetString("MobileEquipmentIdentifier"); }
        }

        /// <summary>
        /// 0.0 when unknown.
        /// </summary>
        public Version ProductVersion
        {
            get
            {
                Version version;
                return Version.TryParse(this.GetString("ProductVersion"), out version) ? version : new Version(0, 0);
            }
        }

        /// <summary>
        /// Whether the phone is locked with a passcode.
        /// </summary>
        public bool PasswordProtected
        {
            get { return true.Equals(this.GetValue(null, "PasswordProtected")); }
        }

        /// <summary>
        /// Bytes used on the data partition: its capacity less what is free.
        /// </summary>
        public long UsedDataDiskSize
        {
            get
            {
                return Convert.ToInt64(this.GetValue("com.apple.disk_usage", "TotalDataCapacity") ?? 0L)
                    - Convert.ToInt64(this.GetValue("com.apple.disk_usage", "TotalDataAvailable") ?? 0L);
            }
        }

        /// <summary>
        /// Set by the host once it has checked the backup password.
        /// </summary>
        public bool BackupWillEncryptChecked { get; set; }

        private string GetString(string key)
        {
            object value = this.GetValue(null, key);
            return value == null ? null : Convert.ToString(value);
        }

        private object GetValue(string domain, string key)
        {
            object value;
            return this.device.GetValue(domain, key, out value) == LockdownErrorCode.Success ? value : null;
        }
    }
}
