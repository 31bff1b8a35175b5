using System;
using System.IO;
using System.Text;

using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // Push: the sync: service of the phone, SEND "path,mode", DATA pieces, DONE with the time; the
    // phone answers OKAY or FAIL and the reason. With isdir the remote path is a folder the file goes
    // into under its own name.
    internal class ADBPushFileTask : ADBTransportTask
    {
        private const int FileMode = 0x81A4; // regular file, rw-r--r--
        private IFileProvider source;
        private string remotePath;
        private bool isdir;

        public ADBPushFileTask(string deviceSn, IFileProvider source, string remotePath, bool isdir, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, completed, userState)
        {
            this.source = source;
            this.remotePath = remotePath;
            this.isdir = isdir;
        }

        protected override bool OnWork(object workUserState)
        {
            var remote = this.isdir ? UnixPath.Combine(this.remotePath, this.source.GetFileName()) : this.remotePath;
            if (!this.transport.Connect(this, false, true))
            {
                return false;
            }

            try
            {
                if (!this.transport.SendRequest("sync:"))
                {
                    return false;
                }

                var writer = new BinaryWriter(this.transport.Stream);
                Request(writer, "SEND", Encoding.UTF8.GetBytes(string.Format("{0},{1}", remote, FileMode)));
                var buffer = new byte[64 * 1024];
                long sent = 0;
                using (var input = this.source.OpenRead())
                {
                    int n;
                    while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (this.IsCancelled)
                        {
                            return false;
                        }
                        writer.Write(Encoding.ASCII.GetBytes("DATA"));
                        writer.Write(n);
                        writer.Write(buffer, 0, n);
                        sent += n;
                        this.OnProgress(this.source.Length > 0 ? sent * 100.0 / this.source.Length : 100);
                    }
                }
                writer.Write(Encoding.ASCII.GetBytes("DONE"));
                writer.Write((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());

                var reader = new BinaryReader(this.transport.Stream);
                var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var length = reader.ReadInt32();
                if (id != "OKAY")
                {
                    this.ErrorText = Encoding.UTF8.GetString(reader.ReadBytes(length));
                    return false;
                }
                Request(writer, "QUIT", new byte[0]);
                return true;
            }
            catch (IOException e)
            {
                this.ErrorText = e.Message;
                return false;
            }
            finally
            {
                this.transport.Close();
            }
        }

        private static void Request(BinaryWriter writer, string id, byte[] data)
        {
            writer.Write(Encoding.ASCII.GetBytes(id));
            writer.Write(data.Length);
            writer.Write(data);
        }
    }
}
