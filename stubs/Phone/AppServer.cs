using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Phone
{
    /// <summary>
    /// Stands for the app on the phone that the desktop's Session (ZALRELIN.Device.Android.Protocols)
    /// talks to. It listens on a TCP port of 127.0.0.1; each packet is a 4-byte big-endian length
    /// and UTF-8 XML. It answers each &lt;iq type="get|set" id="N"&gt;&lt;query ns=".."
    /// action=".."&gt; with &lt;iq type="result" id="N"&gt;&lt;query ...&gt; or
    /// &lt;iq type="error" id="N"&gt;&lt;error code=".."&gt;, from the records in its AppStore:
    /// - a get lists a kind's records as &lt;item&gt; elements, a page of them when pagesize is given;
    /// - a set adds a record (giving it and its new sub-records ids, answered with the desktop's
    ///   ids as oldid), updates the one with its id (only the fields sent), removes it, or removes
    ///   the whole kind when no record is sent (for sms, its threads and messages);
    /// - bindport opens (or closes) another listener on a port, answering the port it took;
    /// - it pushes &lt;msg&gt;&lt;body ns="calllog" action="CallIn"&gt; for an incoming call.
    /// </summary>
    public class AppServer : IDisposable
    {
        private static readonly string[] Kinds =
        {
            "contact", "group", "account", "calllog", "blockednumber", "bookmark", "alarm",
            "calendar", "event", "soundsetting", "wallpapersetting", "playlist",
        };

        private readonly AppStore store;
        private readonly AppServer owner;
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Dictionary<int, AppServer> channels = new Dictionary<int, AppServer>();
        private string callNumber;
        private string callName;

        public AppServer(string phoneFolder, int port)
            : this(new AppStore(phoneFolder), port, null)
        {
        }

        private AppServer(AppStore store, int port, AppServer owner)
        {
            this.store = store;
            this.owner = owner;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "app " + Port }.Start();
        }

        /// <summary>
        /// Stops listening and drops every connection and every bound channel.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            TcpClient[] open;
            lock (clients)
                open = clients.ToArray();
            foreach (TcpClient client in open)
                client.Close();
            AppServer[] bound;
            lock (channels)
                bound = channels.Values.ToArray();
            foreach (AppServer channel in bound)
                channel.Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// A call comes in from number: pushed to the connected desktops with the name of the contact
        /// that has the number, unless a name is given.
        /// </summary>
        public void PushCallIn(string number, string name)
        {
            if (name == null)
            {
                lock (store.Gate)
                {
                    XElement contact = store.Load("contact").Elements("item").FirstOrDefault(
                        c => c.Elements("numbers").Any(n => (string)n.Element("value") == number));
                    if (contact != null)
                        name = (string)contact.Element("name");
                }
            }
            callNumber = number;
            callName = name;
            PushCall("CallIn", number, name);
        }

        public void Push(XElement body)
        {
            TcpClient[] open;
            lock (clients)
                open = clients.ToArray();
            foreach (TcpClient client in open)
            {
                try
                {
                    Write(client, new XElement("msg", body));
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                }
            }
        }

        private void PushCall(string action, string number, string name)
        {
            Push(new XElement("body", new XAttribute("ns", "calllog"), new XAttribute("action", action),
                new XElement("item", new XElement("number", number), name != null ? new XElement("name", name) : null)));
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                lock (clients)
                    clients.Add(client);
                new Thread(Serve) { IsBackground = true }.Start(client);
            }
        }

        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                Stream stream = client.GetStream();
                byte[] head = new byte[4];
                bool end = false;
                while (!end)
                {
                    stream.ReadExactly(head, 0, 4);
                    byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
                    stream.ReadExactly(body, 0, body.Length);
                    XElement iq = XElement.Parse(Encoding.UTF8.GetString(body));
                    Write(client, Answer(iq, out end));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException || e is XmlException)
            {
            }
            lock (clients)
                clients.Remove(client);
            client.Close();
        }

        private static void Write(TcpClient client, XElement packet)
        {
            byte[] body = Encoding.UTF8.GetBytes(packet.ToString(SaveOptions.DisableFormatting));
            byte[] frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            lock (client)
                client.GetStream().Write(frame, 0, frame.Length);
        }

        private XElement Answer(XElement iq, out bool end)
        {
            XElement query = iq.Element("query") ?? new XElement("query");
            string ns = (string)query.Attribute("ns");
            string action = (string)query.Attribute("action") ?? "none";
            end = ns == "session" && action == "remove";
            XElement result = new XElement("query", new XAttribute("ns", ns ?? string.Empty));
            try
            {
                if ((string)iq.Attribute("type") == "get")
                    Get(ns, query, result);
                else
                    Set(ns, action, query, result);
                return new XElement("iq", new XAttribute("type", "result"), iq.Attribute("id"), result);
            }
            catch (AppError e)
            {
                return new XElement("iq", new XAttribute("type", "error"), iq.Attribute("id"),
                    new XElement("error", new XAttribute("code", e.Code), e.Message));
            }
        }

        private void Get(string ns, XElement query, XElement result)
        {
            if (ns == "heart")
                return;
            if (ns == "sms")
            {
                lock (store.Gate)
                {
                    result.Add(store.Load("thread").Elements("item").Select(e => Named(e, "thread")));
                    result.Add(store.Load("sms").Elements("item").Select(e => Named(e, "sms")));
                }
                return;
            }
            CheckKind(ns);
            List<XElement> items;
            lock (store.Gate)
                items = store.Load(ns).Elements("item").ToList();
            int size = (int?)query.Attribute("pagesize") ?? 0;
            if (size > 0)
            {
                int page = (int?)query.Attribute("page") ?? 0;
                result.Add(new XAttribute("page", page), new XAttribute("pagecount", Math.Max(1, (items.Count + size - 1) / size)),
                    new XAttribute("total", items.Count));
                items = items.Skip(page * size).Take(size).ToList();
            }
            result.Add(items);
        }

        private void Set(string ns, string action, XElement query, XElement result)
        {
            switch (ns)
            {
                case "session":
                    return;
                case "bindport":
                    Bind(action, (int?)query.Attribute("port") ?? 0, result);
                    return;
                case "call":
                    Hangup();
                    return;
                case "resetfactory":
                    lock (store.Gate)
                        store.Clear();
                    return;
                case "mediascan":
                    result.Add(Scan((string)query.Attribute("path")));
                    return;
                case "sms":
                    // Each thread or sms element is saved in its own kind; a batch updates them. A
                    // message whose thread the phone does not know goes, as the phone files it, into
                    // the thread of its address. A remove without a record removes them all.
                    if (action == "remove" && !query.HasElements)
                    {
                        Save("thread", action, null, false);
                        Save("sms", action, null, false);
                    }
                    foreach (XElement record in query.Elements().ToList())
                    {
                        XElement threadId = record.Name == "sms" ? record.Element("threadid") : null;
                        lock (store.Gate)
                        {
                            XElement threads = store.Load("thread");
                            XElement own = threads.Elements("item").FirstOrDefault(t => (string)t.Element("address") == (string)record.Element("address"));
                            if (threadId != null && AppStore.Find(threads, (int)threadId) == null && own != null)
                                threadId.Value = own.Element("id").Value;
                        }
                        result.Add(Named(Save(record.Name.LocalName, action == "batch" ? "update" : action, record, false), record.Name.LocalName));
                    }
                    return;
            }
            CheckKind(ns);
            if (ns == "account")
                throw new AppError(403, "The accounts cannot be changed");
            result.Add(Save(ns, action, query.Elements().FirstOrDefault(), ns.EndsWith("setting")));
        }

        /// <summary>
        /// Adds, updates or removes one record of a kind (or, for remove without a record, all of
        /// them) and answers the record as stored. A setting kind holds one record without an id.
        /// </summary>
        private XElement Save(string kind, string action, XElement record, bool setting)
        {
            if (record == null && action != "remove")
                throw new AppError(400, "No record to " + action + " in " + kind);
            lock (store.Gate)
            {
                XElement items = store.Load(kind);
                XElement stored = null;
                int sentId = record != null ? (int?)record.Element("id") ?? 0 : 0;
                if (setting)
                    stored = items.Element("item");
                else if (action != "add" && record != null)
                    stored = AppStore.Find(items, sentId);
                switch (action)
                {
                    case "add":
                        stored = new XElement("item", new XElement("id", AppStore.NextId(items)), new XElement("oldid", sentId));
                        items.Add(stored);
                        break;
                    case "update":
                        if (stored == null && !setting)
                            throw new AppError(404, "No " + kind + " with id " + sentId);
                        if (stored == null)
                            items.Add(stored = new XElement("item"));
                        break;
                    case "remove":
                        if (record == null)
                            items.RemoveNodes();
                        else if (stored == null)
                            throw new AppError(404, "No " + kind + " with id " + sentId);
                        else
                            stored.Remove();
                        store.Save(kind, items);
                        return null;
                    default:
                        throw new AppError(400, "Unknown action " + action + " on " + kind);
                }
                Merge(items, stored, record, action == "add");
                XElement answer = new XElement(stored);
                stored.Elements("oldid").Remove();
                foreach (XElement sub in stored.Elements())
                    sub.Elements("oldid").Remove();
                store.Save(kind, items);
                return answer;
            }
        }

        /// <summary>
        /// Writes the fields of record into stored. A field that has an id of its own is a
        /// sub-record: its state says whether it is added (it gets a new id, with the sent one as
        /// oldid), removed, or changed in place; in a new record every sub-record is added.
        /// </summary>
        private static void Merge(XElement items, XElement stored, XElement record, bool added)
        {
            foreach (XElement field in record.Elements())
            {
                string name = field.Name.LocalName;
                if (name == "id" || name == "oldid" || name == "state")
                    continue;
                XElement subId = field.Element("id");
                if (subId == null)
                {
                    stored.Elements(name).Remove();
                    stored.Add(new XElement(field));
                    continue;
                }
                string state = (string)field.Element("state") ?? "None";
                XElement old = stored.Elements(name).FirstOrDefault(e => (string)e.Element("id") == subId.Value);
                if (old != null)
                    old.Remove();
                if (state == "Remove")
                    continue;
                XElement copy = new XElement(field);
                copy.Elements("state").Remove();
                copy.Elements("oldid").Remove();
                if (state == "Add" || added)
                {
                    copy.Element("id").Value = AppStore.NextId(items).ToString();
                    copy.Add(new XElement("oldid", subId.Value));
                }
                stored.Add(copy);
            }
        }

        /// <summary>
        /// Opens another listener sharing this app's data, on the port asked for or, when that is
        /// taken, on a free one; or closes the one on that port.
        /// </summary>
        private void Bind(string action, int port, XElement result)
        {
            AppServer root = owner ?? this;
            lock (root.channels)
            {
                AppServer channel;
                if (action == "remove")
                {
                    if (!root.channels.TryGetValue(port, out channel))
                        throw new AppError(404, "No channel on port " + port);
                    root.channels.Remove(port);
                    channel.Stop();
                    return;
                }
                if (!root.channels.TryGetValue(port, out channel))
                {
                    channel = new AppServer(store, port, root);
                    try
                    {
                        channel.Start();
                    }
                    catch (SocketException)
                    {
                        channel = new AppServer(store, 0, root);
                        channel.Start();
                    }
                    root.channels[channel.Port] = channel;
                }
                result.Add(new XElement("port", channel.Port));
            }
        }

        /// <summary>
        /// Ends the ringing call: it goes into the call log as missed and the hang-up is pushed.
        /// </summary>
        private void Hangup()
        {
            AppServer root = owner ?? this;
            string number = root.callNumber;
            if (number == null)
                throw new AppError(404, "No call to hang up");
            root.callNumber = null;
            XElement entry = new XElement("calllog", new XElement("number", number), new XElement("name", root.callName),
                new XElement("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()), new XElement("duration", 0),
                new XElement("type", "IncomingMissed"));
            Save("calllog", "add", entry, false);
            root.PushCall("Hangup", number, root.callName);
        }

        /// <summary>
        /// The media store keeps one id per scanned path.
        /// </summary>
        private XElement Scan(string path)
        {
            lock (store.Gate)
            {
                XElement items = store.Load("media");
                XElement media = items.Elements("item").FirstOrDefault(e => (string)e.Element("path") == path);
                if (media == null)
                {
                    items.Add(media = new XElement("item", new XElement("id", AppStore.NextId(items)), new XElement("path", path)));
                    store.Save("media", items);
                }
                return new XElement(media);
            }
        }

        private static void CheckKind(string ns)
        {
            if (Array.IndexOf(Kinds, ns) < 0)
                throw new AppError(404, "Unknown data kind " + ns);
        }

        private static XElement Named(XElement record, string name)
        {
            if (record == null)
                return null;
            XElement copy = new XElement(record);
            copy.Name = name;
            return copy;
        }
    }
}
