using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A file to read from that is a stream already open, read from where it stands. ownsStream:
    /// disposing the provider closes the stream; otherwise it stays open for its owner.
    /// </summary>
    public class StreamProvider : IFileProvider
    {
        private readonly Stream stream;
        private readonly bool ownsStream;

        public StreamProvider(Stream stream, bool ownsStream)
        {
            this.stream = stream;
            this.ownsStream = ownsStream;
        }

        public bool Exists
        {
            get { return stream != null; }
        }

        public long Length
        {
            get { return stream.CanSeek ? stream.Length - stream.Position : -1; }
        }

        public string GetFileName()
        {
            FileStream file = stream as FileStream;
            return file != null ? Path.GetFileName(file.Name) : string.Empty;
        }

        public string GetFileExtension()
        {
            return Path.GetExtension(GetFileName());
        }

        public Stream OpenRead(FileOptions options = FileOptions.None)
        {
            return ownsStream ? stream : new UnclosableStream(stream);
        }

        public void Dispose()
        {
            if (ownsStream)
                stream.Dispose();
        }
    }
}
