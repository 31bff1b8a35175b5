using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android.ADB
{
    /// <summary>
    /// A job done through the adb server's host protocol, on 127.0.0.1 at the server port of the
    /// settings. Its transport hands the connection to the phone of DeviceSn (host:transport:SN) and
    /// sends a service request (shell:COMMAND, sync:...); each request is its length in 4 hex digits
    /// and the text, answered OKAY, or FAIL and the reason. A shell reply is read line by line into
    /// the task's Output.
    /// </summary>
    internal class ADBTransportTask : AsyncReadLineTask, IADBTransportTask
    {
        protected readonly Transport transport;

        public ADBTransportTask(string deviceSn, SyncCompletedHandler completed, Object userState)
            : base(completed, userState)
        {
            this.transport = new Transport(deviceSn);
        }

        public string DeviceSn
        {
            get { return this.transport.DeviceSn; }
            set { this.transport.DeviceSn = value; }
        }

        /// <summary>
        /// The text as one word of the phone's shell: a backslash before each character sh treats
        /// specially.
        /// </summary>
        protected static string ShellPathEscape(string text)
        {
            var sb = new StringBuilder();
            foreach (var c in text)
            {
                if (" \t\"'\\$`!&|;<>()[]{}*?~#".IndexOf(c) >= 0)
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        internal class Transport
        {
            private ADBTransportTask task;
            private TcpClient client;

            public Transport(string deviceSn)
            {
                this.DeviceSn = deviceSn;
            }

            public string DeviceSn { get; set; }

            /// <summary>
            /// How the last request or read ended.
            /// </summary>
            public AdbResponseStatus Status { get; private set; }

            /// <summary>
            /// The open connection, for a service's own protocol (sync:).
            /// </summary>
            public Stream Stream { get; private set; }

            /// <summary>
            /// Opens a connection to the adb server for the task; with startServer the server is
            /// started when it does not answer, with selectDevice the connection is handed to the
            /// phone. A failure's reason becomes the task's ErrorText.
            /// </summary>
            public bool Connect(ADBTransportTask task, bool startServer, bool selectDevice)
            {
                this.task = task;
                this.Close();
                this.client = Open();
                if (this.client == null && startServer && AdbHelper.StartServer(task))
                {
                    this.client = Open();
                }
                if (this.client == null)
                {
                    task.ErrorText = "cannot connect to the adb server";
                    return false;
                }
                this.Stream = this.client.GetStream();
                return !selectDevice || this.SendRequest("host:transport:" + this.DeviceSn);
            }

            private static TcpClient Open()
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, BaseConfig.Instance.Adb.ServerPort);
                    return client;
                }
                catch (SocketException)
                {
                    client.Dispose();
                    return null;
                }
            }

            /// <summary>
            /// True when the server (or, past host:transport, the phone) answers OKAY.
            /// </summary>
            public bool SendRequest(string request)
            {
                try
                {
                    var data = Encoding.UTF8.GetBytes(request);
                    this.Stream.Write(Encoding.ASCII.GetBytes(data.Length.ToString("x4")), 0, 4);
                    this.Stream.Write(data, 0, data.Length);
                    var status = this.ReadText(4);
                    if (status == "OKAY")
                    {
                        this.Status = AdbResponseStatus.OKAY;
                    }
                    else if (status == "FAIL")
                    {
                        this.task.ErrorText = this.ReadString();
                        this.Status = AdbResponseStatus.Failure;
                    }
                    else
                    {
                        this.Status = AdbResponseStatus.ResponseInvalid;
                    }
                }
                catch (IOException e)
                {
                    this.task.ErrorText = e.Message;
                    this.Status = AdbResponseStatus.ReadResponseError;
                }
                return this.Status == AdbResponseStatus.OKAY;
            }

            /// <summary>
            /// A text of the server's: its length in 4 hex digits, then the text.
            /// </summary>
            public string ReadString()
            {
                return this.ReadText(Convert.ToInt32(this.ReadText(4), 16));
            }

            private string ReadText(int length)
            {
                var data = new byte[length];
                this.Stream.ReadExactly(data, 0, length);
                return Encoding.UTF8.GetString(data);
            }

            /// <summary>
            /// Reads the reply to its end, giving each line to handler without its "\n"; false when the
            /// task was cancelled or the connection broke first.
            /// </summary>
            public bool ReadAndDump(NewLineHandler handler)
            {
                var decoder = Encoding.UTF8.GetDecoder();
                var data = new byte[16 * 1024];
                var chars = new char[Encoding.UTF8.GetMaxCharCount(data.Length)];
                var line = new StringBuilder();
                try
                {
                    int n;
                    while ((n = this.Stream.Read(data, 0, data.Length)) > 0)
                    {
                        if (this.task.IsCancelled)
                        {
                            this.Status = AdbResponseStatus.Cancelled;
                            return false;
                        }
                        var count = decoder.GetChars(data, 0, n, chars, 0);
                        for (var i = 0; i < count; i++)
                        {
                            if (chars[i] == '\n')
                            {
                                handler(line.ToString());
                                line.Length = 0;
                            }
                            else
                            {
                                line.Append(chars[i]);
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    this.task.ErrorText = e.Message;
                    this.Status = AdbResponseStatus.ReadResponseError;
                    return false;
                }
                if (line.Length > 0)
                {
                    handler(line.ToString());
                }
                this.Status = AdbResponseStatus.Read;
                return true;
            }

            /// <summary>
            /// Empties the task's Output, so that it holds only the reply read next.
            /// </summary>
            public void ClearOutput()
            {
                this.task.ClearOutput();
            }

            public void Close()
            {
                if (this.client != null)
                {
                    this.client.Dispose();
                }
                this.client = null;
                this.Stream = null;
            }
        }
    }
}
