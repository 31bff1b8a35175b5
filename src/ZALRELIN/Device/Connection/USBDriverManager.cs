using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// The catalogue's names and icons of the phones seen: a USB node is looked up by its ids
    /// (RemoteDeviceOperate); what the catalogue knew is kept, to be found again by maker and model.
    /// </summary>
    public static class USBDriverManager
    {
        private static readonly List<DeviceBaseInfo> known = new List<DeviceBaseInfo>();

        /// <summary>
        /// The phone on the node, with the catalogue's names; the node's own names, as unknown, when
        /// the catalogue lacks it.
        /// </summary>
        public static USBDeviceBaseInfo GetDeviceInfo(DeviceNodeInfo node, MobilePlatformID osPlatform)
        {
            USBDeviceBaseInfo info = RemoteDeviceOperate.GetDeviceFromRemote(node);
            if (info == null)
                return new USBDeviceBaseInfo(node, string.Empty, node.Manufacturer, string.Empty, node.Product, osPlatform, string.Empty, string.Empty, true);
            lock (known)
                known.Add(info);
            return info;
        }

        public static DeviceBaseInfo FindDeviceInfoByModel(string manufacturer, string model)
        {
            lock (known)
                return known.Find(i => string.Equals(i.Manufacturer, manufacturer, StringComparison.OrdinalIgnoreCase) && string.Equals(i.Model, model, StringComparison.OrdinalIgnoreCase));
        }
    }
}
