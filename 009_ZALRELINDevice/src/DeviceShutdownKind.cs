namespace ZALRELIN.Device
{
    /// <summary>
    /// How a phone is shut down: restarted normally, into its bootloader (fastboot) or into
    /// recovery.
    /// </summary>
    public enum DeviceShutdownKind
    {
        Reboot,
        FastbootReboot,
        RecoveryReboot
    }
}
