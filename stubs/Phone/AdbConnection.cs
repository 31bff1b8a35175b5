// Part of the stand-in phone (AdbPhone): one adb transport connection from an adb server. Messages
// are a 24-byte header (command, arg0, arg1, data length, data sum, command ^ 0xffffffff) and the
// data. CNXN is answered with the phone's banner, OPEN starts a service on a new stream (OKAY) or
// refuses it (CLSE), WRTE carries a stream's data and is acknowledged with OKAY, CLSE ends a stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Phone
{
    internal class AdbConnection
    {
        public const uint CNXN = 0x4e584e43, OPEN = 0x4e45504f, OKAY = 0x59414b4f, CLSE = 0x45534c43, WRTE = 0x45545257;
        private const uint Version = 0x01000001;
        private readonly AdbPhone phone;
        private readonly TcpClient client;
        private readonly Stream net;
        private readonly Dictionary<uint, AdbStream> streams = new Dictionary<uint, AdbStream>();
        private uint lastId;

        public AdbConnection(AdbPhone phone, TcpClient client)
        {
            this.phone = phone;
            this.client = client;
            net = client.GetStream();
            MaxData = 4096;
        }

        public int MaxData { get; private set; }

        public bool Closed { get; private set; }

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            byte[] header = new byte[24];
            try
            {
                while (true)
                {
                    net.ReadExactly(header, 0, 24);
                    byte[] data = new byte[BitConverter.ToUInt32(header, 12)];
                    net.ReadExactly(data, 0, data.Length);
                    Handle(BitConverter.ToUInt32(header, 0), BitConverter.ToUInt32(header, 4), BitConverter.ToUInt32(header, 8), data);
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        private void Handle(uint command, uint arg0, uint arg1, byte[] data)
        {
            AdbStream stream;
            lock (streams)
                streams.TryGetValue(arg1, out stream);
            switch (command)
            {
                case CNXN:
                    MaxData = (int)Math.Min(arg1, 256 * 1024);
                    Send(CNXN, Version, (uint)MaxData, Encoding.UTF8.GetBytes(phone.Banner()));
                    break;
                case OPEN:
                    Action<AdbStream> service = phone.Open(Encoding.UTF8.GetString(data).TrimEnd('\0'));
                    if (service == null)
                    {
                        Send(CLSE, 0, arg0, null);
                        break;
                    }
                    AdbStream opened;
                    lock (streams)
                    {
                        opened = new AdbStream(this, ++lastId, arg0);
                        streams[opened.LocalId] = opened;
                    }
                    Send(OKAY, opened.LocalId, arg0, null);
                    new Thread(delegate()
                    {
                        try
                        {
                            service(opened);
                        }
                        catch (Exception)
                        {
                        }
                        opened.Close();
                    }) { IsBackground = true }.Start();
                    break;
                case WRTE:
                    if (stream != null)
                    {
                        stream.Received(data);
                        Send(OKAY, arg1, arg0, null);
                    }
                    break;
                case OKAY:
                    if (stream != null)
                        stream.Acknowledged();
                    break;
                case CLSE:
                    if (stream != null)
                    {
                        Forget(stream);
                        stream.Ended();
                    }
                    break;
            }
        }

        public void Forget(AdbStream stream)
        {
            lock (streams)
                streams.Remove(stream.LocalId);
        }

        public void Send(uint command, uint arg0, uint arg1, byte[] data)
        {
            data = data ?? new byte[0];
            uint sum = 0;
            foreach (byte b in data)
                sum += b;
            byte[] message = new byte[24 + data.Length];
            uint[] header = { command, arg0, arg1, (uint)data.Length, sum, command ^ 0xffffffff };
            Buffer.BlockCopy(header, 0, message, 0, 24);
            Buffer.BlockCopy(data, 0, message, 24, data.Length);
            lock (net)
                net.Write(message, 0, message.Length);
        }

        public void Close()
        {
            if (Closed)
                return;
            Closed = true;
            client.Close();
            AdbStream[] open;
            lock (streams)
            {
                open = new AdbStream[streams.Count];
                streams.Values.CopyTo(open, 0);
                streams.Clear();
            }
            foreach (AdbStream stream in open)
                stream.Ended();
        }
    }
}
