using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    [Flags]
    public enum AppleBackupOptions
    {
        /// <summary>
        /// Back up every file, not only those changed since the last backup.
        /// </summary>
        ForceFullBackup = 1
    }
}
