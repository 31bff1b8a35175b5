// Stand-in for an Android phone's device side of adb (adbd) over TCP: "adb connect 127.0.0.1:PORT"
// lists it as a device, with no authorisation asked. Its storage is a folder, the phone's "/";
// its properties, installed packages and storage sizes are the file phone.json there:
//   { "properties": { "ro.product.model": "Pixel", ... },
//     "packages": { "com.example.app": { "versionCode": 3, "versionName": "1.2", "path": "/data/app/..." } },
//     "storage": { "/data": 8000000000 } }          capacity in bytes of a mount; others take the host disk's
// Services: shell:COMMAND (AdbShell), sync: (AdbSync), framebuffer: (AdbFramebuffer, from screen.raw there),
// tcp:PORT (a stream to 127.0.0.1 at the port that Ports maps PORT to, or PORT itself: the phone's app
// daemon), reboot:[recovery|bootloader].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace Phone
{
    public class AdbPhone : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<AdbConnection> connections = new List<AdbConnection>();
        private readonly object stateLock = new object();

        public AdbPhone(string root, int port)
        {
            Root = Path.GetFullPath(root);
            Directory.CreateDirectory(Root);
            Mode = "device";
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Root { get; private set; }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// The phone's adb serial once connected.
        /// </summary>
        public string Serial
        {
            get { return "127.0.0.1:" + Port; }
        }

        /// <summary>
        /// A phone port (tcp:PORT) to the local port of 127.0.0.1 that serves it.
        /// </summary>
        public ConcurrentDictionary<int, int> Ports { get; } = new ConcurrentDictionary<int, int>();

        /// <summary>
        /// What the phone runs: "device", "recovery" or "bootloader" (where adb does not reach it).
        /// </summary>
        public string Mode { get; private set; }

        public int Reboots { get; private set; }

        /// <summary>
        /// The host path of a path on the phone.
        /// </summary>
        public string Local(string path)
        {
            return Path.Combine(Root, path.TrimStart('/'));
        }

        /// <summary>
        /// Runs read on phone.json, read afresh; with write, what read changed is saved.
        /// </summary>
        public T State<T>(Func<JsonObject, T> read, bool write = false)
        {
            string file = Path.Combine(Root, "phone.json");
            lock (stateLock)
            {
                JsonObject state = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
                foreach (string key in new[] { "properties", "packages", "storage" })
                {
                    if (state[key] == null)
                        state[key] = new JsonObject();
                }
                foreach (KeyValuePair<string, JsonNode> mount in state["storage"].AsObject())
                    Directory.CreateDirectory(Local(mount.Key));
                T result = read(state);
                if (write)
                    File.WriteAllText(file, state.ToJsonString());
                return result;
            }
        }

        public string Property(string name)
        {
            return State(s => (string)s["properties"][name] ?? string.Empty);
        }

        /// <summary>
        /// The phone goes down, dropping every adb connection, and comes up in the mode given.
        /// </summary>
        public void Reboot(string mode)
        {
            Mode = string.IsNullOrEmpty(mode) ? "device" : mode;
            Reboots++;
            Drop();
        }

        private void Drop()
        {
            AdbConnection[] all;
            lock (connections)
            {
                all = connections.ToArray();
                connections.Clear();
            }
            foreach (AdbConnection connection in all)
                connection.Close();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                if (Mode == "bootloader")
                {
                    client.Close();
                    continue;
                }
                AdbConnection connection = new AdbConnection(this, client);
                lock (connections)
                {
                    connections.RemoveAll(c => c.Closed);
                    connections.Add(connection);
                }
                connection.Start();
            }
        }

        /// <summary>
        /// The work of a service for a stream just opened; null refuses it.
        /// </summary>
        internal Action<AdbStream> Open(string service)
        {
            if (service.StartsWith("shell:"))
            {
                return s =>
                {
                    string reboot;
                    s.Write(AdbShell.Run(this, service.Substring(6), out reboot));
                    if (reboot != null)
                        Reboot(reboot);
                    s.Close();
                };
            }
            if (service == "sync:")
                return s => AdbSync.Run(this, s);
            if (service == "framebuffer:")
                return s => AdbFramebuffer.Run(this, s);
            if (service.StartsWith("reboot:"))
            {
                return s => Reboot(service.Substring(7));
            }
            int port;
            if (service.StartsWith("tcp:") && int.TryParse(service.Substring(4), out port))
            {
                int local;
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, Ports.TryGetValue(port, out local) ? local : port);
                }
                catch (SocketException)
                {
                    return null;
                }
                return s => Pump(s, client);
            }
            return null;
        }

        private static void Pump(AdbStream s, TcpClient client)
        {
            NetworkStream net = client.GetStream();
            new Thread(delegate()
            {
                try
                {
                    s.CopyTo(net);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                net.CopyTo(s);
            }
            catch (Exception)
            {
            }
            s.Close();
            client.Close();
        }

        internal string Banner()
        {
            string props = string.Join(";", new[] { "ro.product.name", "ro.product.model", "ro.product.device" }.Select(p => p + "=" + Property(p)));
            return Mode + "::" + props + ";";
        }

        public void Dispose()
        {
            listener.Stop();
            Drop();
        }
    }
}
