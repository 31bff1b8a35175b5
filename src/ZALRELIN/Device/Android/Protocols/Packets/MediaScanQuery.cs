using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Asks the phone's media scanner to scan a file or folder.
    /// </summary>
    public class MediaScanQuery : IQQuery
    {
        [XmlAttribute]
        public string path;

        public MediaScanQuery()
        {
        }

        public MediaScanQuery(string path)
            : base("mediascan")
        {
            this.action = MediaAction.sync;
            this.path = path;
        }
    }
}
