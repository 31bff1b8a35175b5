// Part of the stand-in phone (AdbPhone): one stream of an adb connection, as a Stream for the
// service behind it. Reads take what the host wrote (WRTE) until it closes the stream; a write is
// sent in WRTE messages of at most the connection's size, each waiting for the host's OKAY.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;

namespace Phone
{
    internal class AdbStream : Stream
    {
        private readonly AdbConnection connection;
        private readonly BlockingCollection<byte[]> input = new BlockingCollection<byte[]>();
        private readonly SemaphoreSlim acks = new SemaphoreSlim(0);
        private byte[] current = new byte[0];
        private int offset;
        private volatile bool ended;

        public AdbStream(AdbConnection connection, uint localId, uint remoteId)
        {
            this.connection = connection;
            LocalId = localId;
            RemoteId = remoteId;
        }

        public uint LocalId { get; private set; }

        public uint RemoteId { get; private set; }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        internal void Received(byte[] data)
        {
            if (!input.IsAddingCompleted)
                input.Add(data);
        }

        internal void Acknowledged()
        {
            acks.Release();
        }

        /// <summary>
        /// The host closed the stream, or the connection is gone.
        /// </summary>
        internal void Ended()
        {
            ended = true;
            input.CompleteAdding();
            acks.Release();
        }

        public override int Read(byte[] buffer, int start, int count)
        {
            while (offset == current.Length)
            {
                if (!input.TryTake(out current, Timeout.Infinite))
                {
                    current = new byte[0];
                    return 0;
                }
                offset = 0;
            }
            int n = Math.Min(count, current.Length - offset);
            Array.Copy(current, offset, buffer, start, n);
            offset += n;
            return n;
        }

        public override void Write(byte[] buffer, int start, int count)
        {
            while (count > 0)
            {
                if (ended)
                    throw new IOException("stream closed");
                int n = Math.Min(count, connection.MaxData);
                byte[] data = new byte[n];
                Array.Copy(buffer, start, data, 0, n);
                connection.Send(AdbConnection.WRTE, LocalId, RemoteId, data);
                acks.Wait();
                start += n;
                count -= n;
            }
        }

        public void Write(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            Write(data, 0, data.Length);
        }

        /// <summary>
        /// The phone ends the stream (CLSE), once.
        /// </summary>
        public override void Close()
        {
            if (!ended)
            {
                ended = true;
                input.CompleteAdding();
                connection.Forget(this);
                try
                {
                    connection.Send(AdbConnection.CLSE, LocalId, RemoteId, null);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
