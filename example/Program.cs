// The front end the program lacks, played on the stand-ins: it starts an adb server of its own and
// two stand-in phones (stubs/Phone), starts DeviceManager on the phone this program runs on
// (stubs/Android), plugs the first phone in over USB and reaches the second over the network, and
// prints the phones as they arrive and leave.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using Android.Content;
using Android.Hardware.Usb;
using Phone;
using ZALRELIN.Device;

namespace Example
{
    public static class Program
    {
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
            AdbPhone first = NewPhone(root, "Pixel 3", "google", "9");
            AdbPhone second = NewPhone(root, "Mate 20", "HUAWEI", "10");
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
                usb.Attach(cable);
                Adb("connect " + first.Serial);
                // The second is reached over the network.
                Adb("connect " + second.Serial);
                Wait(() => DeviceManager.Connections.Length == 2 && Array.TrueForAll(DeviceManager.Connections, c => c.Status == DeviceConnectionStatus.Connected));
                foreach (IDeviceConnection connection in DeviceManager.Connections)
                    Print("ready", connection);

                // The first is unplugged, the second let go.
                Adb("disconnect " + first.Serial);
                usb.Detach(cable);
                Adb("disconnect " + second.Serial);
                Wait(() => DeviceManager.Connections.Length == 0);
                DeviceManager.Stop();
                return 0;
            }
            finally
            {
                Adb("kill-server");
                first.Dispose();
                second.Dispose();
                Directory.Delete(root, true);
            }
        }

        private static AdbPhone NewPhone(string root, string model, string maker, string release)
        {
            string folder = Path.Combine(root, model.Replace(' ', '_'));
            Directory.CreateDirectory(folder);
            JsonObject properties = new JsonObject { ["ro.product.model"] = model, ["ro.product.manufacturer"] = maker,
                ["ro.product.brand"] = maker, ["ro.build.version.release"] = release, ["ro.build.version.sdk"] = "28" };
            File.WriteAllText(Path.Combine(folder, "phone.json"), new JsonObject { ["properties"] = properties }.ToJsonString());
            return new AdbPhone(folder, 0);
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
