namespace ZALRELIN.Device
{
    /// <summary>
    /// What the phone is running: its system (Normal) or one of its boot, flash and repair modes.
    /// </summary>
    public enum DeviceWorkingMode
    {
        Normal = 0,
        Boot,
        Flash,
        Repair,
        DownloadMode,
        FastbootMode,
        RecoveryMode,
    }
}
