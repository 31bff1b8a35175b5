// Throwaway declarations of types another part writes; the lead drops this file at merge.
namespace ZALRELIN.Device
{
    public enum ConnectionStep
    {
        RequestUSBInterfacePermission
    }
}

namespace ZALRELIN.Device
{
    // Throwaway stand-in for the connection model's DeviceBaseInfo (written in wt-conn, same
    // constructor); the iOS connection gives one as its DeviceInfo.
    public class DeviceBaseInfo : IDeviceBaseInfo
    {
        public DeviceBaseInfo(string id, string address, string alias, string manufacturer, string brand, string model, MobilePlatformID osPlatform, string smallIcon, string largeIcon, bool isUnknown)
        {
            Id = id;
            PSN = id;
            Address = address;
            Manufacturer = manufacturer;
            Model = model;
            OSPlatform = osPlatform;
            DisplayName = alias;
        }

        public string Id { get; private set; }
        public MobilePlatformID OSPlatform { get; private set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string PSN { get; set; }
        public string DisplayName { get; private set; }
        public string Address { get; set; }
    }
}
