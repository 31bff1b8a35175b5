using System.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Writes the property lists a backup folder holds.
    /// </summary>
    public static class PListHelper
    {
        /// <summary>
        /// Saves the list in XML, the form iTunes leaves Manifest.plist in.
        /// </summary>
        public static void SavePlistFile(NSDictionary plist, Stream stream)
        {
            plist.Save(stream, NSPropertyListFormat.Xml);
        }
    }
}
