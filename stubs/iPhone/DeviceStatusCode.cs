// Part of the iPhone protocol stand-in: the keys of a backup's Status.plist and of the status a
// phone reports at the end of a backup service request.
namespace ZALRELIN.Device.IOS.Protocols
{
    public static class DeviceStatusCode
    {
        public const string BackupState = "BackupState";
        public const string Date = "Date";
        public const string IsFullBackup = "IsFullBackup";
        public const string SnapshotState = "SnapshotState";
        public const string UUID = "UUID";
        public const string Version = "Version";

        public const string ErrorCode = "ErrorCode";
        public const string ErrorDescription = "ErrorDescription";
        public const string Content = "Content";
    }
}
