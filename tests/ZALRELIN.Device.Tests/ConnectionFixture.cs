using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Servers;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// The stand-in web services on a free port of 127.0.0.1, serving a temp folder, with the
    /// program's hosts, drivers folder and iCloud download folder pointed at them.
    /// </summary>
    public class ConnectionFixture : IDisposable
    {
        private readonly StandInServer server;

        public ConnectionFixture()
        {
            // The USB layer reads the system's devices once the watch has begun, as at the program's start.
            ZALRELIN.Device.Interop.DeviceHelper.RegisterDevicesNotify(new HandleRef(null, StandInPhone.App.Handle), null, null);
            Root = Path.Combine(Path.GetTempPath(), "zalrelin-conn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "server", "drivers"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer(ServerFolder, port);

            string host = "127.0.0.1:" + port;
            foreach (string key in new[] { "DriversHost", "CloudApiHost", "DriverApiHost", "ConnectApiHost" })
                BaseConfig.Instance.GetSection("Servers").values[key] = host;
            BaseConfig.Instance.GetSection("Drivers").values["DriversPath"] = Path.Combine(Root, "Drivers");
            BaseConfig.Instance.WorkingDirectory.values["iCloudBackupFolder"] = Path.Combine(Root, "iCloudBackup");
        }

        public string Root { get; private set; }

        public string ServerFolder
        {
            get { return Path.Combine(Root, "server"); }
        }

        public string DriversPath
        {
            get { return BaseConfig.Instance.Drivers.DriversPath; }
        }

        /// <summary>
        /// Installs recorded by the driver installer stand-in beside the program.
        /// </summary>
        public static string InstalledLog
        {
            get { return Path.Combine(BaseConfig.AppPath, "DriverStore", "installed.txt"); }
        }

        /// <summary>
        /// Records the device's driver as installed, as the driver installer stand-in does.
        /// </summary>
        public static void RecordDriver(string deviceId)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(InstalledLog));
            File.AppendAllText(InstalledLog, deviceId + "\tphone.inf\n");
        }

        public static void MakeDriverZip(string zipFile, string infName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry(infName).Open()))
                    writer.Write("[Version]\nSignature=\"$Windows NT$\"\nClass=AndroidUsbDeviceClass\n");
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("amd64/winusb.sys").Open()))
                    writer.Write("driver");
            }
        }

        /// <summary>
        /// Lines of the file that contain every part.
        /// </summary>
        public static List<string> Lines(string file, params string[] parts)
        {
            List<string> found = new List<string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (Array.TrueForAll(parts, p => line.Contains(p)))
                        found.Add(line);
                }
            }
            return found;
        }

        /// <summary>
        /// Lines(file, parts), waiting up to 10 s for one to be written.
        /// </summary>
        public static List<string> WaitLines(string file, params string[] parts)
        {
            List<string> found = Lines(file, parts);
            for (int i = 0; i < 100 && found.Count == 0; i++, found = Lines(file, parts))
                Thread.Sleep(100);
            return found;
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }

    [CollectionDefinition("Connection")]
    public class ConnectionCollection : ICollectionFixture<ConnectionFixture>
    {
    }

    /// <summary>
    /// DeviceManager's phones with the stand-in web services: an adb server and the services of
    /// their own, the settings pointed at both, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Phone and services", DisableParallelization = true)]
    public class PhoneAndServicesCollection : ICollectionFixture<AdbFixture>, ICollectionFixture<ConnectionFixture>
    {
    }

    /// <summary>
    /// A USB node as the system would show it, changed by the test.
    /// </summary>
    public class TestNode : IDeviceNodeInfo
    {
        public TestNode(int vid, int pid)
        {
            VID = vid;
            PID = pid;
            Id = string.Format(@"USB\VID_{0:X4}&PID_{1:X4}\{2}", vid, pid, Guid.NewGuid().ToString("N"));
            SerialNumber = Guid.NewGuid().ToString("N").Substring(0, 12);
            OldIds = new List<string> { Id };
        }

        public string Id { get; private set; }
        public string HardwareId { get { return Id; } }
        public int VID { get; private set; }
        public int PID { get; private set; }
        public string SerialNumber { get; private set; }
        public string Manufacturer { get { return "HUAWEI"; } }
        public string Product { get { return "Mate"; } }
        public DeviceNodeStatus Status { get; set; }
        public bool IsAvailable { get { return true; } }
        public USBConnectionStatus ConnectionStatus { get; set; }
        public USBDeviceSpeed DeviceSpeed { get { return USBDeviceSpeed.High; } }
        public ICollection<string> OldIds { get; private set; }
        public object WpdNode { get { return null; } }
        public bool ReplugWorks { get; set; }
        public List<DeviceNodeStateChange> Changes = new List<DeviceNodeStateChange>();
        public int Refreshes;

        public IAsyncTask ChangeState(DeviceNodeStateChange change)
        {
            Changes.Add(change);
            if (ReplugWorks)
                Status = DeviceNodeStatus.Ok;
            return new DummyAsyncTask(ReplugWorks, null);
        }

        public bool Eject(EjectDeviceOptions options) { return true; }

        public void Refresh() { Refreshes++; }
    }

    /// <summary>
    /// A USB connection whose phone is ready (and connects) once Prepare says so; the test sets
    /// Prepare and what the wait for readiness does.
    /// </summary>
    public class TestUsbConnection : USBDeviceConnection
    {
        public TestUsbConnection(TestNode node)
            : base(new USBDeviceBaseInfo(node, "Mate", "HUAWEI", "HUAWEI", "Mate", MobilePlatformID.Android, string.Empty, string.Empty, false))
        {
            Node = node;
        }

        public TestNode Node { get; private set; }
        public Func<DeviceConnectPrepareStatus> Prepare = () => DeviceConnectPrepareStatus.Ready;
        public Func<WaitReadyState, bool> WaitReady = state => false;

        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            return Prepare();
        }

        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
        {
            return WaitReady(expectState);
        }

        public override AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Connect", delegate(AsyncTask t)
            {
                if ((Prepare() & DeviceConnectPrepareStatus.Ready) != DeviceConnectPrepareStatus.Ready)
                    return false;
                Status = (DeviceConnectionStatus)toStatus;
                return true;
            }, completed, userState);
        }
    }
}
