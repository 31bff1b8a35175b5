using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum MobileResLoadWays
    {
        Unknown = 0,
        Protocol = 0x1,
        File = 0x2,
        Database = 0x4,
        /// <summary>
        /// Relay and Backup reuse the MobileResLoadWay bits, so these members keep their meaning
        /// when cast between the two enums. Database (0x4) exists only here.
        /// </summary>
        Relay = MobileResLoadWay.Relay,
        Backup = MobileResLoadWay.Backup,

        BackupDatabase = Database | Backup,
        RelayDatabase = Database | Relay,
        FileDatabase = Database | File,

        NoBackup = Protocol | File | Relay,

        /// <summary>
        /// MediaDir takes a bit that MobileResLoadWay does not use (its bits run to 0x200), so a
        /// cast between the two enums does not turn a MobileResLoadWay member into MediaDir.
        /// </summary>
        MediaDir = 0x400,

        BackupLoad = Backup,
    }
}
