using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using Android.Hardware.Usb;
using Phone;
using Xunit;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Tests
{
    [Collection("Phone")]
    public class DeviceManagerTests : IDisposable
    {
        private readonly AdbFixture fixture;
        private readonly BlockingCollection<Tuple<bool, IDeviceConnection>> events = new BlockingCollection<Tuple<bool, IDeviceConnection>>();
        private readonly DeviceListChangedEventHandler inserted, removed;

        public DeviceManagerTests(AdbFixture fixture)
        {
            this.fixture = fixture;
            inserted = d => events.Add(Tuple.Create(true, d.Connection));
            removed = d => events.Add(Tuple.Create(false, d.Connection));
            DeviceManager.DeviceInserted += inserted;
            DeviceManager.DeviceRemoved += removed;
            Assert.True(DeviceManager.Start(new HandleRef(null, StandInPhone.App.Handle)));
        }

        public void Dispose()
        {
            DeviceManager.Stop();
            DeviceManager.DeviceInserted -= inserted;
            DeviceManager.DeviceRemoved -= removed;
        }

        /// <summary>
        /// The next event (arrived, or left) of a connection that match takes; others are passed over.
        /// </summary>
        private IDeviceConnection Next(bool arrived, Predicate<IDeviceConnection> match)
        {
            Tuple<bool, IDeviceConnection> e;
            while (events.TryTake(out e, 15000))
            {
                if (e.Item1 == arrived && match(e.Item2))
                    return e.Item2;
            }
            throw new TimeoutException("no such event");
        }

        [Fact]
        public void AUsbPhoneGetsItsAdbConnectionOnceAdbHasItAndLeavesWhenUnplugged()
        {
            AdbPhone phone = fixture.NewPhone(1 << 20, 1 << 20);
            UsbDevice usb = StandInPhone.AndroidPhone("/dev/bus/usb/004/002", phone.Serial);
            ConnectionFixture.RecordDriver(usb.DeviceName);
            StandInPhone.Usb.Attach(usb);
            try
            {
                USBADBConnection connection = (USBADBConnection)Next(true, c => c is USBADBConnection);
                Assert.Equal(phone.Serial, connection.DeviceInfo.PSN);
                Assert.Contains(connection, DeviceManager.Connections);
                Assert.IsType<AndroidDevice>(DeviceManager.Devices.Cast<IMobileDevice>().Single(d => d.Connection == connection));
                Assert.NotEqual(DeviceConnectionStatus.Connected, connection.Status);

                // The phone shows up in adb: the connection waiting for it becomes ready.
                string result;
                Assert.True(AdbHelper.Execute(null, "connect " + phone.Serial, string.Empty, out result));
                Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.Connected, 15000));
                Assert.Equal("Pixel 3", connection.DeviceInfo.Model);

                StandInPhone.Usb.Detach(usb);
                Assert.Same(connection, Next(false, c => c is USBADBConnection));
                Assert.DoesNotContain(connection, DeviceManager.Connections);
            }
            finally
            {
                if (StandInPhone.Usb.DeviceList.ContainsKey(usb.DeviceName))
                    StandInPhone.Usb.Detach(usb);
                AdbHelper.Execute(null, "disconnect " + phone.Serial, string.Empty, out string result);
            }
        }

        [Fact]
        public void AnIPhoneUsbmuxdListsArrivesAsAPairedIOSDeviceAndLeavesWhenUnplugged()
        {
            // Only the iPhone's events: adb phones of other tests come and go too.
            BlockingCollection<Tuple<bool, IMobileDevice>> devices = new BlockingCollection<Tuple<bool, IMobileDevice>>();
            DeviceListChangedEventHandler inserted = d => { if (d is IOSDevice) devices.Add(Tuple.Create(true, d)); };
            DeviceListChangedEventHandler removed = d => { if (d is IOSDevice) devices.Add(Tuple.Create(false, d)); };
            DeviceManager.DeviceInserted += inserted;
            DeviceManager.DeviceRemoved += removed;
            try
            {
                using (TestIPhone phone = new TestIPhone())
                {
                    DeviceListener.Attach(phone.Phone);
                    Tuple<bool, IMobileDevice> e;
                    Assert.True(devices.TryTake(out e, 15000) && e.Item1);
                    IOSDevice device = Assert.IsType<IOSDevice>(e.Item2);
                    Assert.True(SpinWait.SpinUntil(() => device.Connection.Status == DeviceConnectionStatus.FinalConnect, 15000));
                    Assert.True(((IIOSDeviceConnection)device.Connection).BaseDevice.HavePairedRecord());

                    DeviceListener.Detach(phone.Udid);
                    Assert.True(devices.TryTake(out e, 15000) && !e.Item1);
                    Assert.Same(device, e.Item2);
                    Assert.DoesNotContain(device, DeviceManager.Devices);
                }
            }
            finally
            {
                DeviceManager.DeviceInserted -= inserted;
                DeviceManager.DeviceRemoved -= removed;
            }
        }

        /// <summary>
        /// An iPhone whose user declines to trust the computer is an IOSDevice too, left Online, unpaired.
        /// </summary>
        [Fact]
        public void AnIPhoneThatDeclinesTrustStaysOnline()
        {
            using (TestIPhone phone = new TestIPhone())
            {
                phone.Set("Device.plist", "TrustComputer", false);
                DeviceListener.Attach(phone.Phone);
                IDeviceConnection connection = Next(true, c => c is IIOSDeviceConnection);
                Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.Online && !connection.IsConnecting, 15000));
                Assert.IsType<IOSDevice>(DeviceManager.Devices.Cast<IMobileDevice>().Single(d => d.Connection == connection));
                Assert.False(((IIOSDeviceConnection)connection).BaseDevice.HavePairedRecord());
            }
        }

        [Fact]
        public void APhoneAdbListsOverTcpIsFoundAndLostWhenNoLongerListed()
        {
            AdbPhone phone = fixture.NewPhone(1 << 20, 1 << 20);
            string result;
            Assert.True(AdbHelper.Execute(null, "connect " + phone.Serial, string.Empty, out result));
            IDeviceConnection connection = Next(true, c => c.DeviceInfo.PSN == phone.Serial);
            Assert.IsType<WirelessADBConnection>(connection);
            Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.Connected, 15000));

            Assert.True(AdbHelper.Execute(null, "disconnect " + phone.Serial, string.Empty, out result));
            Assert.Same(connection, Next(false, c => c.DeviceInfo.PSN == phone.Serial));
            Assert.DoesNotContain(connection, DeviceManager.Connections);
        }
    }

    /// <summary>
    /// USB phones that DeviceManager connects with the stand-in web services behind [Servers].
    /// </summary>
    [Collection("Phone and services")]
    public class UsbPhoneServicesTests : IDisposable
    {
        private const int Timeout = 30000;
        private readonly AdbFixture adb;
        private readonly ConnectionFixture services;

        public UsbPhoneServicesTests(AdbFixture adb, ConnectionFixture services)
        {
            this.adb = adb;
            this.services = services;
            Assert.True(DeviceManager.Start(new HandleRef(null, StandInPhone.App.Handle)));
        }

        public void Dispose()
        {
            DeviceManager.Stop();
        }

        /// <summary>
        /// The phone's USB device, under a device name no driver install has recorded.
        /// </summary>
        private static UsbDevice UsbPhone(AdbPhone phone)
        {
            Random random = new Random();
            string name;
            do
                name = string.Format("/dev/bus/usb/{0}/{1:D3}", random.Next(100, 1000), random.Next(1, 1000));
            while (ConnectionFixture.Lines(ConnectionFixture.InstalledLog, name + "\t").Count > 0);
            return StandInPhone.AndroidPhone(name, phone.Serial);
        }

        /// <summary>
        /// Plugs the phone in over USB; the connection DeviceManager makes for it.
        /// </summary>
        private static IDeviceConnection Plug(AdbPhone phone, UsbDevice usb)
        {
            StandInPhone.Usb.Attach(usb);
            IDeviceConnection connection = null;
            Assert.True(SpinWait.SpinUntil(() => (connection = Array.Find(DeviceManager.Connections, c => c.DeviceInfo.PSN == phone.Serial)) != null, Timeout));
            return Assert.IsType<USBADBConnection>(connection);
        }

        private static void Unplug(AdbPhone phone, UsbDevice usb)
        {
            StandInPhone.Usb.Detach(usb);
            AdbHelper.Execute(null, "disconnect " + phone.Serial, string.Empty, out string result);
        }

        [Fact]
        public void AUsbPhoneWithItsDriverConnectsAndTheConnectIsReportedAsSucceeded()
        {
            AdbPhone phone = adb.NewPhone(1 << 20, 1 << 20);
            UsbDevice usb = UsbPhone(phone);
            ConnectionFixture.RecordDriver(usb.DeviceName);
            try
            {
                IDeviceConnection connection = Plug(phone, usb);
                Assert.True(AdbHelper.Execute(null, "connect " + phone.Serial, string.Empty, out string result), result);
                Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.Connected, Timeout));
                Assert.NotEmpty(ConnectionFixture.WaitLines(Path.Combine(services.ServerFolder, "reports.txt"),
                    "/api/report_connection", "serial=" + HttpUtility.UrlEncode(phone.Serial), "status=Connected", "result=success"));
            }
            finally
            {
                Unplug(phone, usb);
            }
        }

        [Fact]
        public void AUsbPhoneWithoutItsDriverGetsItLookedUpDownloadedAndInstalledThenConnects()
        {
            ConnectionFixture.MakeDriverZip(Path.Combine(services.ServerFolder, "drivers", "18d1_4ee7.zip"), "pixel.inf");
            AdbPhone phone = adb.NewPhone(64 << 20, 32 << 20);
            phone.State(s => s["packages"][DaemonConfig.Current.PackageName] = new JsonObject { ["versionCode"] = 12, ["versionName"] = "1.2", ["path"] = "/data/app/daemon/base.apk" }, true);
            using (AppServer app = new AppServer(phone.Root, 0))
            {
                app.Start();
                phone.Ports[DaemonConfig.Current.ListenPort] = app.Port;
                UsbDevice usb = UsbPhone(phone);
                try
                {
                    IDeviceConnection connection = Plug(phone, usb);
                    string installed = Assert.Single(ConnectionFixture.WaitLines(ConnectionFixture.InstalledLog, usb.DeviceName + "\t"));
                    Assert.EndsWith(Path.Combine(services.DriversPath, "CloudDriverFolder", "18d1_4ee7", "pixel.inf"), installed);
                    // With its driver, adb reaches the phone.
                    Assert.True(AdbHelper.Execute(null, "connect " + phone.Serial, string.Empty, out string result), result);
                    Assert.True(SpinWait.SpinUntil(() => connection.Status == DeviceConnectionStatus.FinalConnect, Timeout));
                }
                finally
                {
                    Unplug(phone, usb);
                }
            }
        }
    }
}
