namespace ZALRELIN.Device
{
    /// <summary>
    /// Where a connection stands. The order counts: from Normal on the phone is ready (plugged,
    /// its drivers working), from Online on it answers. A connect target of
    /// DeviceConnectionToStatus has the value of the status that fulfils it.
    /// </summary>
    public enum DeviceConnectionStatus
    {
        None = 0,
        NotConnected,
        NotFind,
        Error,
        Offline,
        Poweroff,
        NeedReplug,
        Auth,
        CancelledByUser,
        CancelledByPrivateSchema,
        CancelledByUsbDebug,
        WaitForDeviceClosed,
        WaitForPermission,
        WaitingForUser,
        Checking,
        Downloading,
        WaitingReady,
        Reseting,
        Reserving,
        ConnectWithExtensions,
        Normal,
        Online,
        Connecting,
        Connected,
        FinalConnect,
    }
}
