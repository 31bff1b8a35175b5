namespace ZALRELIN.Device
{
    /// <summary>
    /// What a connect is to reach. A target shares its value with the DeviceConnectionStatus that
    /// fulfils it. ReadyForTransfer and ServiceReady are other names of FinalConnect: the device
    /// opened over the connection answers.
    /// </summary>
    public enum DeviceConnectionToStatus
    {
        Normal = DeviceConnectionStatus.Normal,
        Connected = DeviceConnectionStatus.Connected,
        FinalConnect = DeviceConnectionStatus.FinalConnect,
        PrepareUpgrading = 100,
        Recovery,
        ReadyForTransfer = FinalConnect,
        ServiceReady = FinalConnect,
    }
}
