/*
 * Carries one backed-up photo or video as plain get/set properties with no checks or derived
 * values.
 */
using System.Reflection;

using ZALRELIN.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// Backed-up photo or video row; is_video is an integer flag.
    /// </summary>
    public class photoIcloud
    {
        [Obfuscation]
        public int RowID { get; set; }

        [Obfuscation]
        public string file_name { get; set; }

        /// <summary>
        /// The creation time is held as a double rather than a DateTime, so any conversion happens
        /// wherever it is read.
        /// </summary>
        [Obfuscation]
        public double file_created { get; set; }

        [Obfuscation]
        public long file_size { get; set; }

        [Obfuscation]
        public int is_video { get; set; }

        [Obfuscation]
        public int reserve { get; set; }

        [Obfuscation]
        public string recordName { get; set; }
    }
}
