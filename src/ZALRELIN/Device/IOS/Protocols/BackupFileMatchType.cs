namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// How a backed-up file matched what a handler looks for; no value is named yet.
    /// </summary>
    public enum BackupFileMatchType
    {
    }
}
