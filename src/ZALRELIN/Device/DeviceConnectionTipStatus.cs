namespace ZALRELIN.Device
{
    /// <summary>
    /// The prompt the user is shown while connecting; a prompt is raised once per connect pass.
    /// </summary>
    public enum DeviceConnectionTipStatus
    {
        None = 0,
        Normal,
        NeedReplug,
        NeedAuth,
    }
}
