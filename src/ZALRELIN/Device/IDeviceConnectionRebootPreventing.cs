namespace ZALRELIN.Device
{
    /// <summary>
    /// A connection whose phone is not to be rebooted while it says so. Nothing here calls a member
    /// through it; connections name it among what they are.
    /// </summary>
    public interface IDeviceConnectionRebootPreventing
    {
    }
}
