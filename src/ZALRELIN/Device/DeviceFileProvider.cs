using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A file on a device to read from, through the media's Open. buffered: reads go through a
    /// buffer, for devices that answer small reads slowly.
    /// </summary>
    public class DeviceFileProvider : IFileProvider
    {
        private readonly IFileMedia media;
        private readonly bool buffered;

        public DeviceFileProvider(IFileMedia media, bool buffered)
        {
            this.media = media;
            this.buffered = buffered;
        }

        /// <summary>
        /// The media has a path and is not deleted.
        /// </summary>
        public bool Exists
        {
            get { return !string.IsNullOrEmpty(media.Path) && media.ItemExists(); }
        }

        public long Length
        {
            get { return media.Size; }
        }

        public string GetFileName()
        {
            return media.FileName;
        }

        public string GetFileExtension()
        {
            return media.Extension;
        }

        public Stream OpenRead(FileOptions options = FileOptions.None)
        {
            Stream stream = media.Open(FileStreamAccess.Read, options);
            return buffered && stream != null ? new BufferedStream(stream) : stream;
        }

        public void Dispose()
        {
        }
    }
}
