/*
 * A named place for a location-based alarm: address, title, and latitude and longitude as doubles.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    [Obfuscation]
    public class structuredLocationDB
    {
        public string address { get; set; }
        public string title { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
