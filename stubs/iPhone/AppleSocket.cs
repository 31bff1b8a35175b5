// Stand-in for a connection to one service on the iPhone (through usbmuxd): what the host sends
// goes to the stand-in phone's service, whose answers wait here until the host receives them.
using System;
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AppleSocket : IDisposable
    {
        private readonly object gate = new object();
        private readonly MemoryStream received = new MemoryStream();
        private Func<byte[], byte[]> service;
        private long readPosition;

        internal AppleSocket(Func<byte[], byte[]> service)
        {
            this.service = service;
        }

        public bool Connected
        {
            get { return this.service != null; }
        }

        /// <summary>
        /// Sends one message; -1 when the connection is closed.
        /// </summary>
        public int Send(byte[] buffer, int offset, int count)
        {
            Func<byte[], byte[]> service = this.service;
            if (service == null)
            {
                return -1;
            }
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            byte[] answer = service(data);
            if (answer != null)
            {
                lock (this.gate)
                {
                    this.received.Seek(0, SeekOrigin.End);
                    this.received.Write(answer, 0, answer.Length);
                }
            }
            return count;
        }

        /// <summary>
        /// Reads count bytes, or what is left when the phone has sent fewer; 0 when nothing waits.
        /// </summary>
        public int FixSizeReceive(byte[] buffer, int offset, int count)
        {
            lock (this.gate)
            {
                this.received.Position = this.readPosition;
                int read = this.received.Read(buffer, offset, count);
                this.readPosition += read;
                return read;
            }
        }

        public void Close()
        {
            this.service = null;
        }

        public void Dispose()
        {
            this.Close();
        }
    }
}
