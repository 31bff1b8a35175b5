/*
 * A stored reminder row: an integer RowID, a value string, the list it belongs to and a reserve
 * string.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    public class ReminderIcloud
    {
        [Obfuscation]
        public int RowID { get; set; }
        [Obfuscation]
        public string value { get; set; }
        [Obfuscation]
        public string list { get; set; }
        [Obfuscation]
        public string reserve { get; set; }
    }
}
