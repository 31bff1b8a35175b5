using System;

namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// A media file on the phone as its .list plist keeps it: where it is, its title, size and
    /// times. Each public member is a key of the plist.
    /// </summary>
    public class FileMediaRecord : DataRecord
    {
        public string Path { get; set; }

        public string Title { get; set; }

        public long Size { get; set; }

        public MediaType MediaType { get; set; }

        public DateTime AddedTime { get; set; }

        public DateTime ModifiedTime { get; set; }
    }
}
