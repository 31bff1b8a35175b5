// The front end the program lacks, played on the stand-ins: it starts an adb server of its own and
// two stand-in phones with their app (stubs/Phone), starts DeviceManager on the phone this program
// runs on (stubs/Android), plugs the first phone in over USB and reaches the second over the
// network, prints the phones as they arrive, moves the first phone's contacts and messages to the
// second (MobileDeviceTransferTask), printing its progress and result, and lets the phones go.
// Then it reads an iCloud account on the stand-in web services (stubs/Servers) and the native sync
// library's stand-in: it signs in with a two-step code, prints the contacts and photos it loads, and
// counts and downloads the photos into the settings' iCloudBackupFolder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Hardware.Usb;
using Phone;
using Servers;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.iCloudBackupAndSync;
using ZALRELIN.Device.iCloudBackupAndSync.iCloudSync;
using ZALRELIN.Device.Transfer;

namespace Example
{
    public static class Program
    {
        // The phone's app: its package and the phone port of its sessions (the settings' defaults).
        private const string AppPackage = "com.zalrelin.daemon";
        private const int AppPort = 6000;

        private static int adbPort;

        // The native sync library's stand-in finds the iCloud accounts in the folder this names.
        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        public static int Main(string[] args)
        {
            string root = Path.Combine(Path.GetTempPath(), "zalrelin-example-" + Guid.NewGuid().ToString("N"));
            adbPort = FreePort();
            string services = "http://127.0.0.1:" + FreePort();
            // The program's settings: its adb server on that port, asked every half second; the iCloud
            // services on the stand-in server, and the folder iCloud data is downloaded into.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "ZALRELIN.ini"), "[Adb]\nServerPort=" + adbPort + "\nPollInterval=500\n[Servers]\niCloudLoginUrl="
                + services + "/idmsa\niCloudSetupUrl=" + services + "/setup\niCloudConfigUrl=" + services + "/config/icloudservicesettings.json\n"
                + "[WorkingDirectory]\niCloudBackupFolder=" + Path.Combine(root, "iCloudBackup") + "\n");
            if (!Adb("start-server"))
            {
                Console.Error.WriteLine("adb does not start: install Debian's adb");
                return 1;
            }
            AppServer firstApp, secondApp;
            AdbPhone first = NewPhone(root, "Pixel 3", "google", "9", out firstApp);
            AdbPhone second = NewPhone(root, "Mate 20", "HUAWEI", "10", out secondApp);
            // What the first phone's user has: two contacts and a conversation.
            AppStore data = new AppStore(first.Root);
            Seed(data, "contact", new XElement("item", new XElement("givenname", "Ann"), new XElement("familyname", "Lee"),
                new XElement("numbers", new XElement("id", 1), new XElement("name", "mobile"), new XElement("value", "555-0100"))),
                new XElement("item", new XElement("givenname", "Bob")));
            Seed(data, "thread", new XElement("item", new XElement("address", "555-0100"), new XElement("date", 1700000000000)));
            Seed(data, "sms", new XElement("item", new XElement("threadid", 1), new XElement("address", "555-0100"),
                new XElement("body", "See you at six"), new XElement("type", 1), new XElement("date", 1700000000000)));
            try
            {
                DeviceManager.UnsupportDeviceInserted += c => Print("arrived", c);
                DeviceManager.UnsupportDeviceRemoved += c => Print("left", c);
                DeviceManager.DeviceInserted += d => Print("arrived", d.Connection);
                DeviceManager.DeviceRemoved += d => Print("left", d.Connection);
                Android.App.Activity app = new Android.App.Activity();
                DeviceManager.Start(new HandleRef(app, app.Handle));

                // The first phone is plugged in over USB; adb reaches it by its serial.
                UsbManager usb = (UsbManager)app.GetSystemService(Context.UsbService);
                UsbDevice cable = new UsbDevice("/dev/bus/usb/001/002", 0x18D1, 0x4EE7, UsbClass.PerInterface, 0, 0, "Google", "Pixel", first.Serial,
                    new UsbInterface(0, UsbClass.VendorSpec, 0x42, 1, new UsbEndpoint(0x81, 2, 512, 0), new UsbEndpoint(0x01, 2, 512, 0)));
                // Its driver is installed: the record the driver installer keeps beside the program.
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "DriverStore"));
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "DriverStore", "installed.txt"), cable.DeviceName + "\tphone.inf\n");
                usb.Attach(cable);
                Adb("connect " + first.Serial);
                // The second is reached over the network.
                Adb("connect " + second.Serial);
                Wait(() => DeviceManager.Connections.Length == 2 && Array.TrueForAll(DeviceManager.Connections, c => c.Status == DeviceConnectionStatus.FinalConnect));
                foreach (IDeviceConnection connection in DeviceManager.Connections)
                    Print("ready", connection);

                // The first phone's contacts and messages go to the second.
                IMobileDevice[] devices = DeviceManager.Devices.Cast<IMobileDevice>().ToArray();
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(devices.Single(d => d.Connection.DeviceInfo.PSN == first.Serial),
                    devices.Single(d => d.Connection.DeviceInfo.PSN == second.Serial), TransferContentType.Contacts | TransferContentType.Messages,
                    TransferOptions.None, null, null);
                int shown = -1;
                transfer.ProgressChanged += (sender, e) =>
                {
                    if (e.ProgressPercentage / 25 > shown / 25)
                        Console.WriteLine("transfer {0,3}%", shown = e.ProgressPercentage);
                };
                transfer.Start();
                transfer.WaitDone();
                Console.WriteLine("transfer {0}: {1} of {2} items moved", transfer.IsSuccessCompleted ? "done" : "failed " + transfer.ErrorText,
                    transfer.TotalSucceededCount, transfer.TotalTransferCount);
                AppStore moved = new AppStore(second.Root);
                foreach (XElement contact in moved.Load("contact").Elements("item"))
                    Console.WriteLine("  contact {0} {1}", (string)contact.Element("givenname"), (string)contact.Element("familyname"));
                foreach (XElement sms in moved.Load("sms").Elements("item"))
                    Console.WriteLine("  message {0}: {1}", (string)sms.Element("address"), (string)sms.Element("body"));

                // The first is unplugged, the second let go.
                Adb("disconnect " + first.Serial);
                usb.Detach(cable);
                Adb("disconnect " + second.Serial);
                Wait(() => DeviceManager.Connections.Length == 0);
                DeviceManager.Stop();

                using (new StandInServer(Path.Combine(root, "server"), new Uri(services).Port))
                    return transfer.IsSuccessCompleted && ICloud(Path.Combine(root, "server")) ? 0 : 1;
            }
            finally
            {
                Adb("kill-server");
                firstApp.Stop();
                secondApp.Stop();
                first.Dispose();
                second.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// An iCloud account in the stand-in server's folder, with two contacts, two photos and a
        /// two-step code sent to a trusted device; signed in on the web, its contacts and photos
        /// loaded, and its photos counted and downloaded by the native sync library.
        /// </summary>
        private static bool ICloud(string serverFolder)
        {
            const string appleId = "anna@example.com", password = "s3cret", code = "246810";
            string account = Path.Combine(serverFolder, "icloud", appleId);
            Directory.CreateDirectory(Path.Combine(account, "contacts"));
            Directory.CreateDirectory(Path.Combine(account, "photos"));
            JsonObject device = new JsonObject { ["deviceId"] = "d1", ["deviceName"] = "Anna's iPhone", ["modelName"] = "iPhone 15", ["deviceType"] = "iPhone" };
            File.WriteAllText(Path.Combine(account, "account.json"), new JsonObject { ["password"] = password, ["fullName"] = "Anna Berg",
                ["dsid"] = "1234567", ["code"] = code, ["trustedDevices"] = new JsonArray(device) }.ToJsonString());
            File.WriteAllText(Path.Combine(account, "contacts", "ann.json"), "{\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"phones\":[{\"label\":\"mobile\",\"field\":\"555-0100\"}]}");
            File.WriteAllText(Path.Combine(account, "contacts", "bob.json"), "{\"firstName\":\"Bob\"}");
            File.WriteAllBytes(Path.Combine(account, "photos", "IMG_0001.JPG"), new byte[] { 0xff, 0xd8, 0xff, 0xd9 });
            File.WriteAllBytes(Path.Combine(account, "photos", "IMG_0002.JPG"), new byte[] { 0xff, 0xd8, 0, 0xff, 0xd9 });
            setenv("ICLOUD_STANDIN", serverFolder, 1);

            iCloudBackupAndSyncDevice iCloud = new iCloudBackupAndSyncDevice(new BackupFileInfo(
                Path.Combine(BaseConfig.Instance.WorkingDirectory.iCloudBackupFolder, appleId, "backup", "snapshot")), new Version(17, 0));
            using (iCloudSyncClient client = new iCloudSyncClient(appleId, password))
            {
                IAsyncTask devices = Run(client.Login()) && client.Requires2sa ? client.GetTrustedDevices(null) : null;
                if (devices == null || !Run(devices))
                    return false;
                IVerificationDeviceInfo trusted = ((IVerificationDeviceList)((AsyncTask)devices).Result)[0];
                Console.WriteLine("iCloud   {0}: code sent to {1}", appleId, trusted.DeviceName);
                if (!Run(client.SendVerificationCode(trusted, null)) || !Run(client.ValidateVerificationCode(code, null)))
                    return false;
                Console.WriteLine("iCloud   {0}: code {1} entered, signed in", appleId, code);
                if (!Run(client.LoadContacts(iCloud.ContactManager)) || !Run(client.LoadPhotos(iCloud.PhotoManager)))
                    return false;
                foreach (Contact contact in iCloud.ContactManager.Contacts)
                    Console.WriteLine("  contact {0} {1}", contact.FullName, contact.PhoneNumbers.Count > 0 ? contact.PhoneNumbers[0].Value : string.Empty);
                foreach (Photo photo in iCloud.PhotoManager.Folders.CameraFolder.Items)
                    Console.WriteLine("  photo {0} ({1} bytes)", photo.FileName, photo.Size);
            }

            // The native sync library signs in, counts the photos and downloads them.
            GetiCloudDataInfoTask count = new GetiCloudDataInfoTask(iCloud.BackupDirectoryInfo, iCloudBackupContentTypes.Photos, null, null);
            DownloadProcessInfo counted = null;
            count.StepProgressChanged += (sender, e) => counted = (DownloadProcessInfo)sender;
            if (!Run(new iCloudLoginTask(appleId, password, code, null, null)) || !Run(count))
                return false;
            Console.WriteLine("iCloud   {0} photos to download, {1} bytes", counted.Total, counted.TotalSize);
            SelectedDataDownloadTask download = new SelectedDataDownloadTask(iCloud.BackupDirectoryInfo, iCloudBackupContentTypes.Photos, null, null, null);
            download.StepProgressChanged += (sender, e) =>
            {
                foreach (IPhoto photo in e.Value as List<IPhoto> ?? new List<IPhoto>())
                    Console.WriteLine("  downloaded {0}", Path.GetFullPath(photo.Path));
            };
            return Run(download);
        }

        /// <summary>
        /// Starts the task, when it is not already, and waits for it; its success.
        /// </summary>
        private static bool Run(IAsyncTask task)
        {
            task.Start();
            return task.WaitDone(30000);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A stand-in phone in a folder of its own, with the app installed and listening.
        /// </summary>
        private static AdbPhone NewPhone(string root, string model, string maker, string release, out AppServer app)
        {
            string folder = Path.Combine(root, model.Replace(' ', '_'));
            Directory.CreateDirectory(folder);
            JsonObject properties = new JsonObject { ["ro.product.model"] = model, ["ro.product.manufacturer"] = maker,
                ["ro.product.brand"] = maker, ["ro.build.version.release"] = release, ["ro.build.version.sdk"] = "28" };
            JsonObject packages = new JsonObject { [AppPackage] = new JsonObject { ["versionCode"] = 12, ["versionName"] = "1.2", ["path"] = "/data/app/daemon/base.apk" } };
            File.WriteAllText(Path.Combine(folder, "phone.json"), new JsonObject { ["properties"] = properties, ["packages"] = packages }.ToJsonString());
            AdbPhone phone = new AdbPhone(folder, 0);
            app = new AppServer(folder, 0);
            app.Start();
            phone.Ports[AppPort] = app.Port;
            return phone;
        }

        /// <summary>
        /// Puts records in a kind of the app's data, each with the next id.
        /// </summary>
        private static void Seed(AppStore store, string kind, params XElement[] records)
        {
            XElement items = new XElement("items");
            foreach (XElement record in records)
                items.Add(new XElement("item", new XElement("id", AppStore.NextId(items)), record.Elements()));
            store.Save(kind, items);
        }

        /// <summary>
        /// What the user types: adb, on the program's own server.
        /// </summary>
        private static bool Adb(string command)
        {
            using (Process adb = Process.Start(new ProcessStartInfo("adb", "-P " + adbPort + " " + command) { RedirectStandardOutput = true }))
            {
                adb.StandardOutput.ReadToEnd();
                adb.WaitForExit();
                return adb.ExitCode == 0;
            }
        }

        private static void Wait(Func<bool> done)
        {
            SpinWait.SpinUntil(done, 30000);
        }

        private static void Print(string what, IDeviceConnection connection)
        {
            IDeviceBaseInfo info = connection.DeviceInfo;
            Console.WriteLine("{0,-8} {1} {2} ({3}, {4}, {5})", what, info.Manufacturer, info.Model, info.PSN, connection.Mode, connection.Status);
        }
    }
}
