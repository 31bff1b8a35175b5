namespace ZALRELIN.Device
{
    /// <summary>
    /// How a phone is brought down: rebooted into its system, its bootloader (fastboot) or its
    /// recovery.
    /// </summary>
    public enum DeviceShutdownKind
    {
        Reboot,
        FastbootReboot,
        RecoveryReboot,
    }
}
