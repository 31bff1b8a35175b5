using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Phone;
using Xunit;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// A stand-in phone with its app (AppServer, reached through the phone's adb at the app's port),
    /// found by DeviceManager over adb and opened as an AndroidDevice.
    /// </summary>
    internal sealed class AndroidPhone : IDisposable
    {
        private const int Timeout = 20000;

        private readonly BlockingCollection<IMobileDevice> inserted = new BlockingCollection<IMobileDevice>();
        private readonly DeviceListChangedEventHandler onInserted;

        public AndroidPhone(AdbFixture fixture, bool withApp = true, long data = 64 << 20)
        {
            Adb = fixture.NewPhone(data, 32 << 20);
            Adb.State(s => s["packages"][DaemonConfig.Current.PackageName] = withApp ? new JsonObject { ["versionCode"] = 12, ["versionName"] = "1.2", ["path"] = "/data/app/daemon/base.apk" } : null, true);
            App = new AppServer(Adb.Root, 0);
            App.Start();
            Adb.Ports[DaemonConfig.Current.ListenPort] = App.Port;
            Store = new AppStore(Adb.Root);
            onInserted = d => inserted.Add(d);
            DeviceManager.DeviceInserted += onInserted;
            Assert.True(DeviceManager.Start(new HandleRef(null, StandInPhone.App.Handle)));
            string result;
            Assert.True(AdbHelper.Execute(null, "connect " + Adb.Serial, string.Empty, out result), result);
            IMobileDevice device;
            while (inserted.TryTake(out device, Timeout) && device.Connection.DeviceInfo.PSN != Adb.Serial)
            {
            }
            Device = (AndroidDevice)device;
            Assert.NotNull(Device);
        }

        public AdbPhone Adb { get; private set; }

        public AppServer App { get; private set; }

        /// <summary>
        /// The app's data, app/KIND.xml in the phone's folder.
        /// </summary>
        public AppStore Store { get; private set; }

        public AndroidDevice Device { get; private set; }

        /// <summary>
        /// Waits until the device's command session is open (the connection at FinalConnect).
        /// </summary>
        public bool WaitConnected()
        {
            return System.Threading.SpinWait.SpinUntil(() => Device.Connection.Status == DeviceConnectionStatus.FinalConnect, Timeout);
        }

        /// <summary>
        /// Waits until the device's connect has ended, however it ended.
        /// </summary>
        public bool WaitConnectEnded()
        {
            return System.Threading.SpinWait.SpinUntil(() => Device.Connection.Status >= DeviceConnectionStatus.Connected && !Device.Connection.IsConnecting, Timeout);
        }

        /// <summary>
        /// Puts records in a kind of the app's data: each an item of the given fields, with the next id.
        /// </summary>
        public void Seed(string kind, params XElement[] records)
        {
            XElement items = Store.Load(kind);
            foreach (XElement record in records)
                items.Add(new XElement("item", new XElement("id", AppStore.NextId(items)), record.Elements()));
            Store.Save(kind, items);
        }

        public XElement[] Records(string kind)
        {
            return Store.Load(kind).Elements("item").ToArray();
        }

        public string Local(string path)
        {
            return Adb.Local(path);
        }

        public void Dispose()
        {
            DeviceManager.DeviceInserted -= onInserted;
            DeviceManager.Stop();
            AdbHelper.Execute(null, "disconnect " + Adb.Serial, string.Empty, out string result);
            App.Stop();
        }
    }
}
