using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// What is known of a phone before a device is opened on it: its id, address and serial (PSN),
    /// names from the catalogue (alias, icons) and what its connection learns of it. PSN starts as
    /// the id; Changed tells of a new PSN or a Refresh.
    /// </summary>
    public class DeviceBaseInfo : IDeviceBaseInfo
    {
        private readonly string id;
        private readonly string alias;
        private readonly MobilePlatformID osPlatform;
        private readonly string smallIcon;
        private readonly string largeIcon;
        private readonly bool isUnknown;
        private string psn;

        public DeviceBaseInfo(string id, string address, string alias, string manufacturer, string brand, string model, MobilePlatformID osPlatform, string smallIcon, string largeIcon, bool isUnknown)
        {
            this.id = id;
            this.psn = id;
            this.alias = alias;
            this.osPlatform = osPlatform;
            this.smallIcon = smallIcon;
            this.largeIcon = largeIcon;
            this.isUnknown = isUnknown;
            Address = address;
            Manufacturer = manufacturer;
            Brand = brand;
            Model = model;
            OSVersion = new Version();
        }

        public event EventHandler Changed;

        public string Id
        {
            get { return id; }
        }

        public string PSN
        {
            get { return psn; }
            set
            {
                if (psn == value)
                    return;
                psn = value;
                OnChanged();
            }
        }

        public string Address { get; set; }

        public string Alias
        {
            get { return alias; }
        }

        public string Manufacturer { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public MobilePlatformID OSPlatform
        {
            get { return osPlatform; }
        }

        /// <summary>
        /// 0.0 until the phone tells its version.
        /// </summary>
        public Version OSVersion { get; set; }

        public DeviceWorkingMode WorkingMode { get; set; }

        public string SmallIcon
        {
            get { return smallIcon; }
        }

        public string LargeIcon
        {
            get { return largeIcon; }
        }

        /// <summary>
        /// The catalogue does not know the phone, so its names are guesses.
        /// </summary>
        public bool IsUnknown
        {
            get { return isUnknown; }
        }

        public bool ModelDetected
        {
            get { return !isUnknown && !string.IsNullOrEmpty(Model); }
        }

        public bool ManufacturerDetected
        {
            get { return !isUnknown && !string.IsNullOrEmpty(Manufacturer); }
        }

        /// <summary>
        /// The alias, or else maker and model.
        /// </summary>
        public string DisplayName
        {
            get { return !string.IsNullOrEmpty(alias) ? alias : (Manufacturer + " " + Model).Trim(); }
        }

        public virtual void Refresh()
        {
            OnChanged();
        }

        protected void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
