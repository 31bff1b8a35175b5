/*
 * Exposes read-only string details of one device that can be chosen to receive a verification
 * code.
 */
namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    public interface IVerificationDeviceInfo
    {
        string DeviceId { get; }
        string DeviceName { get; }
        string DeviceModelName { get; }
        string DeviceType { get; }
    }
}
