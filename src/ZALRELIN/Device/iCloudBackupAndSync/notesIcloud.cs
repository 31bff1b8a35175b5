/*
 * Carries one backed-up note as a flat set of get/set properties with no logic of its own, so
 * every value, including the image and media fields, arrives and leaves as a single string or
 * number.
 */
using System.Reflection;

using ZALRELIN.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// Row shape of a backed-up note, with FolderID linking it to a notesFolder entry.
    /// </summary>
    [Obfuscation]
    public class notesIcloud
    {
        [Obfuscation]
        public int RowID { get; set; }

        [Obfuscation]
        public string title { get; set; }

        [Obfuscation]
        public string content { get; set; }

        [Obfuscation]
        public string FallbackImage { get; set; }

        [Obfuscation]
        public string PreviewImages { get; set; }

        [Obfuscation]
        public string Media { get; set; }

        /// <summary>
        /// A text ID kept apart from the integer RowID.
        /// </summary>
        [Obfuscation]
        public string ID { get; set; }

        [Obfuscation]
        public string reserve { get; set; }

        [Obfuscation]
        public double timestamp { get; set; }

        [Obfuscation]
        public string FolderID { get; set; }
    }
}
