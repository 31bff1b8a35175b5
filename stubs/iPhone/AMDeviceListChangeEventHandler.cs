// Part of the usbmuxd stand-in (DeviceListener).
namespace ZALRELIN.Device.IOS.Protocols
{
    public delegate void AMDeviceListChangeEventHandler(AMDeviceListChangeEventArgs e);
}
