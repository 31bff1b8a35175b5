namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// Whether a device node is there.
    /// </summary>
    public enum DevNodeStatus
    {
        Succeed = 0,
        DeviceNotThere = 1
    }
}
