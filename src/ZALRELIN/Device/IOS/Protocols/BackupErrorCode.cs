namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// The values of the "DoPassword" and "DoPasswordComplete" steps of the backup and password
    /// tasks: the phone waits for its user to unlock it, or was unlocked.
    /// </summary>
    public enum BackupErrorCode
    {
        Unknown,
        DeviceIsLocked,
        LockScreeniOS13,
        LockScreeniOS15_7_1,
        LockScreeniOS15_7_1Complete
    }
}
