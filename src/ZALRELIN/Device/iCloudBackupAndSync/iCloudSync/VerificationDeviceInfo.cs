namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// A trusted device of the account, which can be sent a verification code.
    /// </summary>
    public class VerificationDeviceInfo : IVerificationDeviceInfo
    {
        public VerificationDeviceInfo(string deviceId, string deviceName, string deviceModelName, string deviceType)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            DeviceModelName = deviceModelName;
            DeviceType = deviceType;
        }

        public string DeviceId { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceModelName { get; private set; }
        public string DeviceType { get; private set; }
    }
}
