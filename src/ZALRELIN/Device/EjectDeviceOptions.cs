using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum EjectDeviceOptions
    {
        None = 0,
        /// <summary>
        /// Eject without asking or telling the user.
        /// </summary>
        Silent = 0x01,
    }
}
