namespace ZALRELIN.Device
{
    /// <summary>
    /// The driver of a USB phone: not yet known, missing, being installed, installed or failed.
    /// </summary>
    public enum DeviceDriverInstallState
    {
        None = 0,
        Missing,
        Installing,
        Ok,
        Error,
    }
}
