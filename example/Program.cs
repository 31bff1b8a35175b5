// The front end the program lacks, played on the stand-ins: it starts an adb server of its own and
// two stand-in phones with their app (stubs/Phone), starts DeviceManager on the phone this program
// runs on (stubs/Android), plugs the first phone in over USB and reaches the second over the
// network, prints the phones as they arrive, moves the first phone's contacts and messages to the
// second (MobileDeviceTransferTask), printing its progress and result, and lets the phones go.
using System;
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
using ZALRELIN.Device;
using ZALRELIN.Device.Transfer;

namespace Example
{
    public static class Program
    {
        // The phone's app: its package and the phone port of its sessions (the settings' defaults).
        private const string AppPackage = "com.zalrelin.daemon";
        private const int AppPort = 6000;

        private static int adbPort;

        public static int Main(string[] args)
        {
            string root = Path.Combine(Path.GetTempPath(), "zalrelin-example-" + Guid.NewGuid().ToString("N"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            adbPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The program's settings: its adb server on that port, asked every half second.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "ZALRELIN.ini"), "[Adb]\nServerPort=" + adbPort + "\nPollInterval=500\n");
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
                return transfer.IsSuccessCompleted ? 0 : 1;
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
