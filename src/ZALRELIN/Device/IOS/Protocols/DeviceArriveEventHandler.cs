namespace ZALRELIN.Device.IOS.Protocols
{
    public delegate void DeviceArriveEventHandler(object sender, DeviceArriveEventArgs e);
}
