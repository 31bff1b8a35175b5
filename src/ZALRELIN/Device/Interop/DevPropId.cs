namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// A property of a device node (the CM_DRP_ ids of Windows' configuration manager).
    /// </summary>
    public enum DevPropId
    {
        SERVICE = 0x05,
        CLASS = 0x08,
        CLASSGUID = 0x09,
        FRIENDLYNAME = 0x0D,
        UPPERFILTERS = 0x12,
        LOWERFILTERS = 0x13,
        ADDRESS = 0x1D
    }
}
