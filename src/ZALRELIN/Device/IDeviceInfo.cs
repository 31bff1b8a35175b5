/*
 * Device identity and status: serial, brand, model, platform, OS and firmware versions, network
 * identifiers, screen, locale and battery. CustomName is the only settable property. LoadBaseInfo
 * fills the data from an IDeviceBaseInfo. Loaded, Changed and BatteryNotification report load
 * completion, changes and battery updates. Extra key/value data is exposed through a read-only
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Xml.Serialization;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Values start at zero in declared order: ElevationPrivileges is 0, ParseSysVersion is 1,
    /// ReadDeviceBaseSetting is 2.
    /// </summary>
    public enum ProfileDataLoadType
    {
        ElevationPrivileges = 0,
        ParseSysVersion,
        ReadDeviceBaseSetting
    }

    [Obfuscation(Exclude = false)]
    public interface IDeviceInfo : IMobileReadSync
    {
        string SerialNumber { get; }

        string Brand { get; }

        string Manufacturer { get; }

        string Model { get; }

        MobilePlatformID OSPlatform { get; }

        string DisplayName { get; }

        string CustomName { get; set; }

        string Carrier { get; }

        string PhoneNumber { get; }

        string WiFiAddress { get; }

        string IMEI { get; }

        string IMSI { get; }

        string OSVersion { get; }

        Version OSVersionCode { get; }

        string FirmwareVersion { get; }

        Size ScreenSize { get; }

        string Language { get; }

        string Country { get; }

        string Locale { get; }

        string Bootloader { get; }

        string Baseband { get; }

        string BatteryLevel { get; }

        string TimeZone { get; }

        /// <summary>
        /// XmlIgnore excludes this member from XML serialization, as it does DeviceInfoDict.
        /// </summary>
        [XmlIgnore]
        BatteryStatus BatteryStatus { get; }

        bool HasRoot { get; }

        void LoadBaseInfo(IDeviceBaseInfo baseInfo);

        [XmlIgnore]
        IDeviceInfoDictionary DeviceInfoDict { get; }

        event SyncCompletedHandler Loaded;

        event EventHandler Changed;

        event BatteryNotifyEventHandler BatteryNotification;
    }

    /// <summary>
    /// A read-only dictionary view: the indexer and TryGetValue take string keys, and GetEnumerator
    /// is redeclared to return an IDictionaryEnumerator of key/value entries.
    /// </summary>
    public interface IDeviceInfoDictionary : ICollection
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        new IDictionaryEnumerator GetEnumerator();
        bool ContainsKey(string key);
        bool ContainsValue(object value);
        bool TryGetValue(string key, out object value);
        object this[string key] { get; }

    }
}
