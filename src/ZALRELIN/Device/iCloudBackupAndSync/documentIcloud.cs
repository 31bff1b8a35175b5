/*
 * A stored document row: ids, timestamps, name, extension, size and savepath, from which
 * DocumentRecord derives its path fields.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    public class documentIcloud
    {
        [Obfuscation]
        public int RowID { get; set; }

        [Obfuscation]
        public string docwsid { get; set; }

        [Obfuscation]
        public System.DateTime dateCreated { get; set; }

        [Obfuscation]
        public string typeZone { get; set; }

        [Obfuscation]
        public string name { get; set; }

        [Obfuscation]
        public string extension { get; set; }

        [Obfuscation]
        public System.DateTime dateModified { get; set; }

        [Obfuscation]
        public System.DateTime dateChanged { get; set; }

        /// <summary>
        /// An int size that is widened to long in DocumentRecord. There, savepath supplies path,
        /// filename and extension, while this row's extension becomes docType.
        /// </summary>
        [Obfuscation]
        public int filesize { get; set; }

        [Obfuscation]
        public string savepath { get; set; } 
    }
}
