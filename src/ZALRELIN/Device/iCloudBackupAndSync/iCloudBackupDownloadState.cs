namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// How much of an iCloud backup is on this computer: nothing yet, or all of it.
    /// </summary>
    public enum iCloudBackupDownloadState
    {
        None,
        All,
    }
}
