using System;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// A USB phone: its device node, the catalogue's names for it and its serial (PSN) read off the
    /// node. An Android phone is expected to show its adb interface among the node's children.
    /// </summary>
    public class USBDeviceBaseInfo : DeviceBaseInfo, IUSBDeviceBaseInfo
    {
        const string AdbInterfaceId = @"USB\Class_ff&SubClass_42&Prot_01";

        private readonly IDeviceNodeInfo deviceNode;

        public USBDeviceBaseInfo(IDeviceNodeInfo deviceNode, string alias, string manufacturer, string brand, string model, MobilePlatformID osPlatform, string smallIcon, string largeIcon, bool isUnknown)
            : base(deviceNode.Id, string.Empty, alias, manufacturer, brand, model, osPlatform, smallIcon, largeIcon, isUnknown)
        {
            this.deviceNode = deviceNode;
            PSN = deviceNode.SerialNumber;
        }

        public IDeviceNodeInfo DeviceNode
        {
            get { return deviceNode; }
        }

        public DeviceDriverInstallState DriverInstallState { get; set; }

        public string OriginalManufacturer
        {
            get { return deviceNode.Manufacturer; }
        }

        public string OriginalProduct
        {
            get { return deviceNode.Product; }
        }

        /// <summary>
        /// The phone's names came from its portable-device (WPD) node.
        /// </summary>
        public bool HasWpdName
        {
            get { return deviceNode.WpdNode != null; }
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get
            {
                IDeviceNodeInfo node = FindExpectInterface();
                return node != null ? node.Status : DeviceNodeStatus.UnknownDevice;
            }
        }

        /// <summary>
        /// The adb interface node of an Android phone; null for other phones or when it is absent.
        /// </summary>
        public IDeviceNodeInfo FindExpectInterface()
        {
            if (OSPlatform != MobilePlatformID.Android)
                return null;
            foreach (string id in DeviceHelper.GetChildrenIds(deviceNode.Id, true, false))
            {
                if (Array.IndexOf(DeviceHelper.GetDeviceNodeCompatibleds(id), AdbInterfaceId) >= 0)
                    return new DeviceNodeInfo(id);
            }
            return null;
        }

        public bool ContainsExpertInterface()
        {
            return FindExpectInterface() != null;
        }

        /// <summary>
        /// Takes the serial again from the node, which the caller refreshes first.
        /// </summary>
        public override void Refresh()
        {
            PSN = deviceNode.SerialNumber;
            base.Refresh();
        }
    }
}
