using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.Interop;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// Where the program starts. Start watches for phones: USB through DeviceHelper (a phone showing
    /// its adb interface gets a USBADBConnection), and the phones adb lists by host:port, asked every
    /// [Adb] PollInterval milliseconds (a WirelessADBConnection), and the iPhones usbmuxd lists
    /// (DeviceListener; an IOSDeviceConnection and its IOSDevice). Each new connection gets its device
    /// where one can be made (CreateDevice) and is begun connecting; one without a device is announced
    /// as unsupported. A phone that goes (unplugged, no longer listed) is lost: its connection is
    /// removed and announced, its device removed and disposed. Everything is static; an instance is
    /// the same manager as IDeviceManager. On Android an iPhone showing its usbmux interface is opened
    /// and handed to the Apple USB service, which lists it to DeviceListener.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        private static readonly DeviceCollect devices = new DeviceCollect();
        // A held connection, its device (or null) and its connect task.
        private static readonly Dictionary<IDeviceConnection, Tuple<IMobileDevice, IAsyncTask>> held = new Dictionary<IDeviceConnection, Tuple<IMobileDevice, IAsyncTask>>();
        private static volatile bool started;
        private static Timer poll;
        // One poll at a time: one still running when Stop and Start come would act on its older list.
        private static readonly object polling = new object();
        private static IMobileDevice currentDevice;

        public static event EventHandler CurrentDeviceChanged;

        public static event DeviceListChangedEventHandler DeviceInserted;

        public static event DeviceListChangedEventHandler DeviceRemoved;

        public static event UnsupportDeviceEventHandler UnsupportDeviceInserted;

        public static event UnsupportDeviceEventHandler UnsupportDeviceRemoved;

        public static event DeviceListChangedEventHandler DeviceDisposed;

        public static event DeviceListChangingEventHandler DeviceDisposing;

        public static DeviceCollect Devices
        {
            get { return devices; }
        }

        public static IMobileDevice CurrentDevice
        {
            get { return currentDevice; }
            set
            {
                if (currentDevice == value)
                    return;
                currentDevice = value;
                EventHandler handler = CurrentDeviceChanged;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The connections held, with a device or without.
        /// </summary>
        public static IDeviceConnection[] Connections
        {
            get
            {
                lock (held)
                    return new List<IDeviceConnection>(held.Keys).ToArray();
            }
        }

        IDeviceCollect IDeviceManager.Devices { get { return devices; } }
        IMobileDevice IDeviceManager.CurrentDevice { get { return currentDevice; } }
        event EventHandler IDeviceManagerEvents.CurrentDeviceChanged { add { CurrentDeviceChanged += value; } remove { CurrentDeviceChanged -= value; } }
        event DeviceListChangedEventHandler IDeviceManagerEvents.DeviceInserted { add { DeviceInserted += value; } remove { DeviceInserted -= value; } }
        event DeviceListChangedEventHandler IDeviceManagerEvents.DeviceRemoved { add { DeviceRemoved += value; } remove { DeviceRemoved -= value; } }
        event UnsupportDeviceEventHandler IDeviceManagerEvents.UnsupportDeviceInserted { add { UnsupportDeviceInserted += value; } remove { UnsupportDeviceInserted -= value; } }
        event UnsupportDeviceEventHandler IDeviceManagerEvents.UnsupportDeviceRemoved { add { UnsupportDeviceRemoved += value; } remove { UnsupportDeviceRemoved -= value; } }
        event DeviceListChangedEventHandler IDeviceManagerEvents.DeviceDisposed { add { DeviceDisposed += value; } remove { DeviceDisposed -= value; } }
        event DeviceListChangingEventHandler IDeviceManagerEvents.DeviceDisposing { add { DeviceDisposing += value; } remove { DeviceDisposing -= value; } }

        /// <summary>
        /// Starts watching; context is the recipient of USB notices (on Android, the app's context).
        /// On Android the phone the program runs on is a device too: its app is reached at
        /// 127.0.0.1 on the app's port, and its own contacts store serves its contacts.
        /// </summary>
        public static bool Start(HandleRef context)
        {
            lock (held)
            {
                if (started)
                    return true;
                started = true;
            }
            bool watching = DeviceHelper.RegisterDevicesNotify(context, OnUsbChanged, null);
            DeviceListener.Attached += OnIPhoneAttached;
            DeviceListener.Detached += OnIPhoneDetached;
            DeviceListener.Start();
            if (OSUtils.IsAndroid)
                Add(new AndroidWiFiConnection("127.0.0.1", global::Android.OS.Build.Manufacturer, global::Android.OS.Build.Model, string.Empty, DaemonConfig.Current.ListenPort));
            poll = new Timer(Poll, null, 0, Timeout.Infinite);
            return watching;
        }

        /// <summary>
        /// Stops watching and the Apple USB service; the connections held are let go (announced as
        /// removed).
        /// </summary>
        public static void Stop()
        {
            lock (held)
            {
                if (!started)
                    return;
                started = false;
            }
            DeviceHelper.StopDevicesNotify();
            DeviceListener.Attached -= OnIPhoneAttached;
            DeviceListener.Detached -= OnIPhoneDetached;
            poll.Dispose();
            foreach (IDeviceConnection connection in Connections)
                Remove(connection);
            Interop.Android.AndroidUsbNotifier.Cleanup();
        }

        /// <summary>
        /// The device opened over a connection: the Android device over an IAndroidDeviceConnection;
        /// the iOS device is made here once it exists. Others get none.
        /// </summary>
        private static IMobileDevice CreateDevice(IDeviceConnection connection)
        {
            IOSDeviceConnection iPhone = connection as IOSDeviceConnection;
            if (iPhone != null)
                return new IOSDevice(iPhone);
            IAndroidDeviceConnection android = connection as IAndroidDeviceConnection;
            if (android != null)
                return new AndroidDevice(android);
            return null;
        }

        /// <summary>
        /// An iPhone usbmuxd lists gets an IOSDeviceConnection over its AMDevice.
        /// </summary>
        private static void OnIPhoneAttached(AMDeviceListChangeEventArgs e)
        {
            if (started && Find(c => c is IIOSDeviceConnection && c.DeviceInfo.Id == e.Id.PSN) == null)
                Add(new IOSDeviceConnection(new AMDevice(e.Id.PSN)));
        }

        private static void OnIPhoneDetached(AMDeviceListChangeEventArgs e)
        {
            Lose(c => c is IIOSDeviceConnection && c.DeviceInfo.Id == e.Id.PSN);
        }

        private static void OnUsbChanged(IEnumDevNodeInfo info, bool isArrival)
        {
            if (!started)
                return;
            if (!isArrival)
                Lose(c => c.DeviceInfo.Id == info.InstanceId);
            else if (info.ClassGuid == DeviceClassGuids.AndroidUSBClassId && Find(c => c.DeviceInfo.Id == info.InstanceId) == null)
                Add(new USBADBConnection(USBDriverManager.GetDeviceInfo(new DeviceNodeInfo(info.InstanceId), MobilePlatformID.Android)));
            else if (info.ClassGuid == DeviceClassGuids.IOSUSBInterfaceId && OSUtils.IsAndroid)
                DeviceHelper.StartListen(info.InstanceId, IntPtr.Zero);
        }

        /// <summary>
        /// Asks adb for its phones: one listed by host:port that no connection reaches gets one; a
        /// wireless adb connection whose phone is no longer listed is lost.
        /// </summary>
        private static void Poll(object state)
        {
            try
            {
                lock (polling)
                {
                    Dictionary<string, AndroidDeviceStatus> listed = started ? AdbHelper.GetDevices(null) : null;
                    if (listed != null)
                    {
                        foreach (string serial in listed.Keys)
                        {
                            IWirelessConnectionInfo info = new WirelessADBCustomConnectionInfo(serial);
                            if (serial.IndexOf(':') > 0 && Find(c => info.IsEqual(c) || c.DeviceInfo.PSN == serial) == null)
                                Add(info.CreateConnection());
                        }
                        Lose(c => c is WirelessADBConnection && !listed.ContainsKey(c.DeviceInfo.PSN));
                    }
                }
            }
            catch (Exception e)
            {
                Loger.Error("DeviceManager poll: ", e);
            }
            lock (held)
            {
                if (started)
                    poll.Change(BaseConfig.Instance.Adb.PollInterval, Timeout.Infinite);
            }
        }

        private static IDeviceConnection Find(Predicate<IDeviceConnection> match)
        {
            return Array.Find(Connections, match);
        }

        private static void Add(IDeviceConnection connection)
        {
            IMobileDevice device = CreateDevice(connection);
            connection.Losted += OnLosted;
            lock (held)
                held[connection] = Tuple.Create(device, (IAsyncTask)null);
            IAsyncTask connect = connection.BeginConnect(device != null ? DeviceConnectionToStatus.FinalConnect : DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null);
            lock (held)
            {
                if (held.ContainsKey(connection))
                    held[connection] = Tuple.Create(device, connect);
            }
            if (device == null)
            {
                UnsupportDeviceEventHandler handler = UnsupportDeviceInserted;
                if (handler != null)
                    handler(connection);
                return;
            }
            devices.Add(device);
            DeviceListChangedEventHandler inserted = DeviceInserted;
            if (inserted != null)
                inserted(device);
            if (CurrentDevice == null)
                CurrentDevice = device;
        }

        private static void Lose(Predicate<IDeviceConnection> match)
        {
            foreach (IDeviceConnection connection in Connections)
            {
                if (!match(connection))
                    continue;
                DeviceConnection lost = connection as DeviceConnection;
                if (lost != null)
                    lost.OnLosted();
                else
                    Remove(connection);
            }
        }

        private static void OnLosted(object sender, EventArgs e)
        {
            Remove((IDeviceConnection)sender);
        }

        private static void Remove(IDeviceConnection connection)
        {
            Tuple<IMobileDevice, IAsyncTask> entry;
            lock (held)
            {
                if (!held.TryGetValue(connection, out entry))
                    return;
                held.Remove(connection);
            }
            connection.Losted -= OnLosted;
            if (entry.Item2 != null)
                entry.Item2.Cancel();
            IMobileDevice device = entry.Item1;
            if (device == null)
            {
                UnsupportDeviceEventHandler handler = UnsupportDeviceRemoved;
                if (handler != null)
                    handler(connection);
                return;
            }
            devices.Remove(device);
            DeviceListChangedEventHandler removed = DeviceRemoved;
            if (removed != null)
                removed(device);
            if (CurrentDevice == device)
                CurrentDevice = devices.Count > 0 ? devices[0] : null;
            CancelEventArgs cancel = new CancelEventArgs();
            DeviceListChangingEventHandler disposing = DeviceDisposing;
            if (disposing != null)
                disposing(device, cancel);
            if (cancel.Cancel)
                return;
            device.Dispose();
            DeviceListChangedEventHandler disposed = DeviceDisposed;
            if (disposed != null)
                disposed(device);
        }
    }
}
