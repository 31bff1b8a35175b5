using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// The device resources guarded by a lock each (AMDevice.GetResLock); BeginLockRes takes them
    /// as flags.
    /// </summary>
    [Flags]
    public enum AMDeviceResKey
    {
        Camera = 1
    }
}
