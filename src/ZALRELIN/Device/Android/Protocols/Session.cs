using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// The command channel to the app on the phone: one TCP connection carrying packets, each a
    /// 4-byte big-endian length and that many bytes of UTF-8 XML.
    /// - A request: &lt;iq type="get|set" id="N"&gt;&lt;query ns="kind" action=".."/&gt;&lt;/iq&gt;.
    /// - Its answer: &lt;iq type="result" id="N"&gt;&lt;query .../&gt;&lt;/iq&gt;, or
    ///   &lt;iq type="error" id="N"&gt;&lt;error code="C"&gt;text&lt;/error&gt;&lt;/iq&gt;.
    /// - A message the phone pushes: &lt;msg&gt;&lt;body ns="kind" .../&gt;&lt;/msg&gt;, handed to PacketDispatcher.
    /// A session begins with a set on ns "session" and ends with a remove on it; while in session
    /// a get on ns "heart" every 10 s raises HeartCheck when answered. When the connection drops,
    /// every request still waiting completes as disconnected.
    /// </summary>
    public class Session : IDisposable
    {
        private const int HeartInterval = 10000;

        private readonly object gate = new object();
        private readonly object writeGate = new object();
        private readonly Dictionary<int, Reply> pending = new Dictionary<int, Reply>();
        private readonly PacketDispatcher dispatcher;
        private string address;
        private int port;
        private TcpClient client;
        private NetworkStream stream;
        private Timer heart;
        private IIQAsyncResult startTask;
        private volatile bool inSession;
        private volatile bool connectCancelled;
        private int lastId;

        public Session()
        {
            dispatcher = new PacketDispatcher(this);
        }

        public event PacketLogHandler PacketLog;

        public event EventHandler BeginSession;

        public event EventHandler EndSession;

        public event EventHandler DisConnected;

        public event EventHandler HeartCheck;

        /// <summary>
        /// Subscribed for channels that move to another port; this protocol keeps every channel on
        /// the port it was opened on, so it is not raised.
        /// </summary>
        public event ReplacePortHandler ReplacePort;

        public PacketDispatcher PacketDispatcher
        {
            get { return dispatcher; }
        }

        public string DeviceSN { get; set; }

        public string Address
        {
            get { return address; }
        }

        public int Port
        {
            get { return port; }
        }

        public bool IsConnected
        {
            get
            {
                TcpClient c = client;
                return c != null && c.Connected;
            }
        }

        public bool InSession
        {
            get { return inSession; }
        }

        /// <summary>
        /// Set when the connection was lost rather than closed by this side.
        /// </summary>
        public bool IsNeedReconnect { get; set; }

        public void Init(string address, int port)
        {
            this.address = address;
            this.port = port;
        }

        /// <summary>
        /// Connects when not connected (trying retries more times, a second apart) and sends the
        /// start of the session; WaitSessionStart waits for the phone to accept it. The mode the
        /// phone is reached by is not sent.
        /// </summary>
        public void StartSession(DeviceConnectionMode mode, int retries)
        {
            Start(retries);
        }

        protected void Start(int retries)
        {
            connectCancelled = false;
            for (int i = 0; !IsConnected && !Connect() && i < retries && !connectCancelled; i++)
                Thread.Sleep(1000);
            startTask = SendIQPacket(new IQPacket(IQPacketType.set, new MediaIQQuery("session", MediaAction.add)), OnSessionStarted, null);
        }

        public bool WaitSessionStart(int milliseconds)
        {
            IIQAsyncResult task = startTask;
            return task != null && task.WaitDone(milliseconds) && inSession;
        }

        public void CancelConnect()
        {
            connectCancelled = true;
            DisConnect();
        }

        /// <summary>
        /// Tells the phone the session ends, without waiting for its answer, and disconnects.
        /// </summary>
        public void KillSession()
        {
            if (inSession)
            {
                IQPacket end = new IQPacket(IQPacketType.set, new MediaIQQuery("session", MediaAction.remove));
                end.Id = Interlocked.Increment(ref lastId);
                Write(end);
            }
            DisConnect();
        }

        public void DisConnect()
        {
            Close(false);
        }

        public void Dispose()
        {
            DisConnect();
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler responseHandler, SyncPageReadHandler pageHandler, SyncCompletedHandler completed, object userState)
        {
            IQQueryTask task = new IQQueryTask(packet, responseHandler, pageHandler, completed, userState);
            task.Start(this);
            return task;
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler responseHandler, SyncCompletedHandler completed, object userState)
        {
            return SendIQPacket(packet, responseHandler, null, completed, userState);
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler responseHandler, object userState)
        {
            return SendIQPacket(packet, responseHandler, null, null, userState);
        }

        public IIQAsyncResult SendIQPacket(IQPacketType type, IQQuery query, SyncCompletedHandler completed, object userState)
        {
            return SendIQPacket(new IQPacket(type, query), null, null, completed, userState);
        }

        /// <summary>
        /// Sends a request with a new id; the reply is completed by its answer, or as disconnected.
        /// </summary>
        internal Reply Send(IQPacket packet, object userState)
        {
            Reply reply = new Reply(userState);
            lock (gate)
            {
                packet.Id = ++lastId;
                reply.Id = packet.Id;
                pending[packet.Id] = reply;
            }
            if (!Write(packet))
                Forget(reply, IQResponseType.disconnected, -1, "The session to the phone is not connected");
            return reply;
        }

        /// <summary>
        /// Stops waiting for the answer to a request and completes it with the given state.
        /// </summary>
        internal void Forget(Reply reply, IQResponseType state, int errorCode, string errorText)
        {
            lock (gate)
                pending.Remove(reply.Id);
            reply.Complete(new IQResponseEventArgs(state, reply.UserState, null, errorCode, errorText));
        }

        private void OnSessionStarted(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
                return;
            lock (gate)
            {
                if (client == null)
                    return;
                inSession = true;
                heart = new Timer(OnHeartTimer, null, HeartInterval, HeartInterval);
            }
            Raise(BeginSession);
        }

        private void OnHeartTimer(object state)
        {
            if (inSession)
                SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("heart")), OnHeart, null);
        }

        private void OnHeart(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
                Raise(HeartCheck);
        }

        private bool Connect()
        {
            TcpClient c = new TcpClient();
            lock (gate)
                client = c;
            try
            {
                c.Connect(address, port);
                c.NoDelay = true;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                lock (gate)
                {
                    if (client == c)
                        client = null;
                }
                c.Close();
                Log("connect to " + address + ":" + port + " failed: " + e.Message);
                return false;
            }
            NetworkStream s = c.GetStream();
            lock (gate)
                stream = s;
            new Thread(Read) { IsBackground = true, Name = "Session " + address + ":" + port }.Start(s);
            return true;
        }

        private bool Write(IQPacket packet)
        {
            string xml = packet.ToXml();
            byte[] body = Encoding.UTF8.GetBytes(xml);
            byte[] frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            NetworkStream s = stream;
            if (s == null)
                return false;
            try
            {
                lock (writeGate)
                    s.Write(frame, 0, frame.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Lost(s);
                return false;
            }
            Log("> " + xml);
            return true;
        }

        private void Read(object state)
        {
            NetworkStream s = (NetworkStream)state;
            try
            {
                byte[] head = new byte[4];
                while (true)
                {
                    s.ReadExactly(head, 0, 4);
                    byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
                    s.ReadExactly(body, 0, body.Length);
                    string xml = Encoding.UTF8.GetString(body);
                    Log("< " + xml);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);
                    OnPacket(doc.DocumentElement);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is XmlException)
            {
            }
            Lost(s);
        }

        private void OnPacket(XmlElement packet)
        {
            if (packet.Name == "msg")
            {
                dispatcher.Dispatch(packet);
                return;
            }
            int id;
            int.TryParse(packet.GetAttribute("id"), out id);
            Reply reply;
            lock (gate)
            {
                if (!pending.TryGetValue(id, out reply))
                    return;
                pending.Remove(id);
            }
            if (packet.GetAttribute("type") == IQPacketType.error.ToString())
            {
                XmlElement error = packet["error"];
                int code = 0;
                if (error != null)
                    int.TryParse(error.GetAttribute("code"), out code);
                reply.Complete(new IQResponseEventArgs(IQResponseType.error, reply.UserState, packet["query"], code, error != null ? error.InnerText : null));
            }
            else
            {
                reply.Complete(new IQResponseEventArgs(IQResponseType.response, reply.UserState, packet["query"], 0, null));
            }
        }

        /// <summary>
        /// The connection of s dropped; nothing happens when this side already closed it.
        /// </summary>
        private void Lost(NetworkStream s)
        {
            lock (gate)
            {
                if (stream != s)
                    return;
                IsNeedReconnect = true;
            }
            Close(true);
        }

        private void Close(bool lost)
        {
            TcpClient c;
            bool wasInSession;
            Reply[] replies;
            lock (gate)
            {
                c = client;
                if (c == null)
                    return;
                client = null;
                stream = null;
                wasInSession = inSession;
                inSession = false;
                replies = new Reply[pending.Count];
                pending.Values.CopyTo(replies, 0);
                pending.Clear();
                if (heart != null)
                {
                    heart.Dispose();
                    heart = null;
                }
            }
            c.Close();
            string reason = lost ? "The session to the phone was lost" : "The session to the phone was closed";
            foreach (Reply reply in replies)
                reply.Complete(new IQResponseEventArgs(IQResponseType.disconnected, reply.UserState, null, -1, reason));
            if (wasInSession)
                Raise(EndSession);
            Raise(DisConnected);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Log(string packet)
        {
            PacketLogHandler log = PacketLog;
            if (log != null)
                log(this, packet);
        }

        /// <summary>
        /// The answer a sent request waits for.
        /// </summary>
        internal sealed class Reply
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);
            private IQResponseEventArgs args;

            public Reply(object userState)
            {
                UserState = userState;
            }

            public int Id { get; set; }

            public object UserState { get; private set; }

            public void Complete(IQResponseEventArgs e)
            {
                lock (done)
                {
                    if (args != null)
                        return;
                    args = e;
                }
                done.Set();
            }

            public IQResponseEventArgs Wait()
            {
                done.WaitOne();
                return args;
            }
        }
    }
}
