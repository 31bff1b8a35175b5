/*
 * A notes folder row: an integer RowID, a string ID and the folder's display name, held as plain
 * properties.
 */
using System.Reflection;

using ZALRELIN.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    [Obfuscation]
    public class notesFolder
    {
        [Obfuscation]
        public int RowID { get; set; }

        [Obfuscation]
        public string ID { get; set; }

        [Obfuscation]
        public string FolderName { get; set; }
    }
}
