namespace ZALRELIN.Device
{
    /// <summary>
    /// State of a USB device node: working, not working (gone or stopped), working with problems,
    /// or unknown to the system (no driver).
    /// </summary>
    public enum DeviceNodeStatus
    {
        Ok = 0,
        NotWork,
        Dodgy,
        UnknownDevice,
    }
}
