using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The media files the phone's media scanner found under the scanned path, with their ids in
    /// the phone's media store.
    /// </summary>
    public class MediaScanResponse : IQResponse
    {
        [XmlElement("item")]
        public MediaNode[] items;

        public class MediaNode
        {
            public int id;
            public string path;
        }
    }
}
