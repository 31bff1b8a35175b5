using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A place to write to that is a stream already open. ownsStream: the writer's disposing of
    /// the stream closes it; otherwise it stays open for its owner to read back.
    /// </summary>
    public class StreamConsumer : IFileConsumer
    {
        private readonly Stream stream;
        private readonly bool ownsStream;

        public StreamConsumer(Stream stream, bool ownsStream)
        {
            this.stream = stream;
            this.ownsStream = ownsStream;
        }

        public Stream OpenWrite()
        {
            return ownsStream ? stream : new UnclosableStream(stream);
        }
    }
}
