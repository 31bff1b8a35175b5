namespace ZALRELIN.Device
{
    public enum DeviceNodeStateChange
    {
        /// <summary>
        /// Have the system enumerate the node again, as if it were unplugged and plugged back.
        /// </summary>
        NeedReplug,
    }
}
