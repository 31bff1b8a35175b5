// Stand-in for the host's client of one iPhone service started through lockdown: it sends and
// receives property list packets (4-byte big-endian length, then the list) over its AppleSocket.
using System;
using System.Buffers.Binary;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class Service : IDisposable
    {
        protected readonly AMDevice device;
        private readonly string name;
        private AppleSocket socket;

        public Service(AMDevice device, string name)
        {
            this.device = device;
            this.name = name;
        }

        public bool Started
        {
            get { return this.socket != null && this.socket.Connected; }
        }

        public AppleSocket Socket
        {
            get { return this.socket; }
        }

        /// <summary>
        /// Starts the service on the phone; false when lockdown refuses it (no pairing, no device).
        /// </summary>
        public virtual bool Start()
        {
            this.Stop();
            AppleSocket started;
            if (this.device.StartService(this.name, out started) == LockdownErrorCode.Success)
            {
                this.socket = started;
            }
            return this.Started;
        }

        public virtual void Stop()
        {
            AppleSocket socket = this.socket;
            if (socket != null)
            {
                this.socket = null;
                socket.Close();
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        public bool SendPacket(NSDictionary packet, NSPropertyListFormat format)
        {
            byte[] body = new NSPropertyList(packet).GetBytes(format);
            return this.SendFrame(body, 0, body.Length);
        }

        public bool ReceivePacket(out NSDictionary packet)
        {
            NSPropertyList plist;
            packet = this.ReceivePList(out plist) ? plist.ContentDict : null;
            return packet != null;
        }

        protected bool SendFrame(byte[] data, int offset, int count)
        {
            AppleSocket socket = this.socket;
            if (socket == null)
            {
                return false;
            }
            byte[] frame = new byte[count + 4];
            BinaryPrimitives.WriteInt32BigEndian(frame, count);
            Array.Copy(data, offset, frame, 4, count);
            return socket.Send(frame, 0, frame.Length) == frame.Length;
        }

        /// <summary>
        /// Reads one packet's length; -1 when none waits.
        /// </summary>
        protected int ReceiveLength()
        {
            byte[] length = new byte[4];
            AppleSocket socket = this.socket;
            return socket != null && socket.FixSizeReceive(length, 0, 4) == 4 ? BinaryPrimitives.ReadInt32BigEndian(length) : -1;
        }

        protected bool ReceivePList(out NSPropertyList plist)
        {
            plist = null;
            int length = this.ReceiveLength();
            if (length <= 0)
            {
                return false;
            }
            byte[] body = new byte[length];
            if (this.socket.FixSizeReceive(body, 0, length) != length)
            {
                return false;
            }
            plist = NSPropertyList.FromData(body);
            return true;
        }
    }
}
