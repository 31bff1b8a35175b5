using System;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// What can be done with a device node (the DN_ flags of Windows' configuration manager).
    /// </summary>
    [Flags]
    public enum DevNodeCapacility
    {
        DriverLoaded = 0x2,
        Disableable = 0x2000,
        Removable = 0x4000
    }
}
