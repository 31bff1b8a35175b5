namespace ZALRELIN.Device
{
    /// <summary>
    /// Names are parsed from and sent as text (os_type), so keep them as spelled. Apple is the
    /// same platform as iOS: the transfer tasks test an iPhone under both names.
    /// </summary>
    public enum MobilePlatformID
    {
        Unknown = 0,
        Android,
        Android2_1,
        iOS,
        iTunes,
        Windows,
        WindowsMobile,
        VIP,
        Primitive,
        Apple = iOS,
    }
}
