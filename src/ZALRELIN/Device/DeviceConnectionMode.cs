namespace ZALRELIN.Device
{
    /// <summary>
    /// The link a connection runs over. USB and USBConnection are other names of IO (a USB
    /// connection), WirelessADB of LAN (adb over the network).
    /// </summary>
    public enum DeviceConnectionMode
    {
        None = 0,
        IO,
        LAN,
        WifiLan,
        Ethernet,
        Sync,
        USB = IO,
        USBConnection = IO,
        WirelessADB = LAN,
    }
}
