/*
 * Tracks USB devices attached to an Android host and reports each arrival and removal to
 * UsbChanged subscribers and to a registered notification callback. StartMonitor turns a JNI
 * handle into a Context, sets up the UsbManager once, reports devices that are already attached,
 * then registers a broadcast receiver whose attach and detach intents feed OnDeviceArrival and
 * OnDeviceRemoved. These keep static dictionaries keyed by device name, by "name#interfaceId" path
 * and by native handle value, guarded by syncObect. One connection object per device sits in
 * connections under its own lock. Two enumerators walk the manager's device list to yield devices,
 * or interfaces matching a class GUID.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop.Android;

namespace ZALRELIN.Device.Interop.Android
{
    /// <summary>
    /// Usb发生变化时触发
    /// </summary>
    /// <param name="usbInfo">描述</param>
    /// <param name="isArrival">true:插入 false:拔出</param>
    public delegate void AndroidUsbChangedEventHandler(IUSBDeviceDescInfo usbInfo, Boolean isArrival);

    /// <summary>
    /// All state is static, so there is one monitor per process; StopMonitor only drops the
    /// receiver and context, while the manager and Init's one-time setup stay until Cleanup.
    /// </summary>
    public static class AndroidUsbNotifier
    {
        /// <summary>
        /// Used both in the receiver's intent filter and in the PendingIntents given to
        /// RequestPermission, so the permission result comes back to the same receiver.
        /// </summary>
        private const string ACTION_USB_PERMISSION = "com.example.devicehelper.USB_PERMISSION";

        /// <summary>
        /// Guards deviceList, devices, deviceHandleMap and intfHandles, and serialises StartMonitor
        /// against StopMonitor; connections is locked on its own instance instead.
        /// </summary>
        private static readonly object syncObect = new object();

        /// <summary>
        /// Usb发生变化事件
        /// </summary>
        public static event AndroidUsbChangedEventHandler UsbChanged;

        /// <summary>
        /// 获取对应Usb设备
        /// </summary>
        static Dictionary<string, UsbDevice> deviceList = new Dictionary<string, UsbDevice>();

        /// <summary>
        /// 获取对应Usb描述信息
        /// </summary>
        static Dictionary<string, IUSBDeviceDescInfo> devices = new Dictionary<string, IUSBDeviceDescInfo>();

        /// <summary>
        /// 获取对应Handle
        /// </summary>
        static Dictionary<nint, string> deviceHandleMap = new Dictionary<nint, string>();

        /// <summary>
        /// 获取对应Interface Handle
        /// </summary>
        static Dictionary<nint, UsbInterface> intfHandles = new Dictionary<nint, UsbInterface>();

        /// <summary>
        /// 已开启连接
        /// </summary>
        static Dictionary<string, AndroidUsbInterface> connections = new Dictionary<string, AndroidUsbInterface>();

        /// <summary>
        /// Receives the broadcasts registered in DoListen and passes them to the static notifier.
        /// </summary>
        private class UsbBroadcastReceiver : BroadcastReceiver
        {
            private UsbManager manager;

            public UsbBroadcastReceiver(UsbManager manager)
            {
                this.manager = manager;
            }
            public override void OnReceive(Context context, Intent intent)
            {
                // The device extra is read before the action is tested, so every branch works on
                // the device named in the intent.
                UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                string action = intent.Action;

                if (action == UsbManager.ActionUsbDeviceAttached)
                {
                    AndroidUsbNotifier.OnDeviceArrival(device);
                }
                else if (action == UsbManager.ActionUsbDeviceDetached)
                {
                    AndroidUsbNotifier.OnDeviceRemoved(device);
                }
                else if (action == AndroidUsbNotifier.ACTION_USB_PERMISSION)
                {
                    // A missing extra defaults to false and is handled like a denial; a grant
                    // takes no action here.
                    bool permission = intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false);
                    if (!permission)
                    {
                        // CloseDevice goes through GetIOInterface, so a denial for a device with
                        // no connection yet first creates and registers one, then closes it.
                        CloseDevice(device);
                    }

                }
            }

            private void OpenDevice(UsbDevice device)
            {
                var conn = AndroidUsbNotifier.GetIOInterface(device);
                conn.Open(IntPtr.Zero);
            }

            private void CloseDevice(UsbDevice device)
            {
                var conn = AndroidUsbNotifier.GetIOInterface(device);
                conn.Close();
            }
        }

        /// <summary>
        /// Replaced only by a non-null argument to StartMonitor, so a later call with null keeps
        /// the earlier callback.
        /// </summary>
        private static USBDeviceArrivalNotification notification;
        /// <summary>
        /// 收取设备发生变化
        /// </summary>
        /// <param name="hRecipient"></param>
        /// <param name="notif"></param>
        /// <returns></returns>
        public static bool StartMonitor(HandleRef hRecipient, USBDeviceArrivalNotification notif)
        {
            if (notif != null)
            {
                notification = notif;
            }

            lock (syncObect)
            {
                // DoNotTransfer wraps the existing Java reference without taking ownership of the
                // JNI handle.
                var newContext = Java.Lang.Object.GetObject<Context>(hRecipient.Handle, JniHandleOwnership.DoNotTransfer);
                // Restarts only for a different context. Calling again with the same context
                // changes nothing, and the method returns true in every case.
                if (newContext != null && newContext != context)
                {
                    // StopMonitor takes syncObect again, which is allowed because C# monitors are
                    // re-entrant on the same thread.
                    StopMonitor();
                    context = newContext;
                    // Init must run before DoListen, which reads manager.
                    Init(context);
                    DoListen();
                }
            }

            return true;
        }

        private static Context context;
        private static UsbManager manager;
        private static UsbBroadcastReceiver usbReceiver;
        private static PendingIntent permissionIntent;

        /// <summary>
        /// 停止收取设备变化信息
        /// </summary>
        public static void StopMonitor()
        {
            lock (syncObect)
            {
                try
                {
                    // Local copy, so the field can be cleared below while the old context is still
                    // used to unregister.
                    var context = AndroidUsbNotifier.context;
                    if (context != null)
                    {
                        // Unregistering a receiver that the context does not hold throws on
                        // Android; the catch logs that and lets the fields be cleared anyway.
                        if (usbReceiver != null)
                            context.UnregisterReceiver(usbReceiver);
                    }
                }
                catch (System.Exception e)
                {
                    Loger.Error(e);
                }

                // Cleared even after a failed unregister, so the next StartMonitor with any
                // non-null context reinitialises listening.
                usbReceiver = null;
                AndroidUsbNotifier.context = null;
            }
        }

        private static void Init(Context context)
        {
            // The body runs once until Cleanup resets inited, so the manager comes from the first
            // context passed in.
            if(!inited)
            {
                AndroidAppleService.Init();
                global::ZALRELIN.DeviceHelper.AndroidHelper.LocalContactManager.Init(context.ApplicationContext);
                manager = (UsbManager)context.GetSystemService(Context.UsbService);
                inited = true;
            }
        }

        /// <summary>
        /// Stops the Apple USB service and resets inited so Init would run its body again.
        /// </summary>
        internal static void Cleanup()
        {
            if(inited)
            {
                AndroidAppleService.stop();
                inited = false;
            }
        }

        /// <summary>
        /// 收集Usb设备变化信息（如had插入拔出）
        /// </summary>
        private static void DoListen()
        {
            // Stale entries are dropped first, then every listed device not yet known by name is
            // reported, so the snapshot matches the hardware before broadcasts start.
            CleanLostDevices();      

            foreach (UsbDevice device in manager.DeviceList.Values)
            {
                // devices is keyed by device name for whole devices, so a device already reported
                // is not announced twice.
                if (!devices.ContainsKey(device.DeviceName))
                {
                    OnDeviceArrival(device);
                }
            }

            IntentFilter filter = new IntentFilter();
            filter.AddAction(UsbManager.ActionUsbDeviceAttached);
            filter.AddAction(UsbManager.ActionUsbDeviceDetached);
            filter.AddAction(ACTION_USB_PERMISSION);

            // Mutable, so the USB service can add its extras, but without the UpdateCurrent of the
            // intent built in RequestDevicePermission. This field is not used for requests in the
            // code shown.
            permissionIntent = PendingIntent.GetBroadcast(context, 0, new Intent(ACTION_USB_PERMISSION), PendingIntentFlags.Mutable);

            // Registered after the initial sweep, using the same manager that Init obtained.
            usbReceiver = new UsbBroadcastReceiver(manager);
            context.RegisterReceiver(usbReceiver, filter);
        }

        public static string GetDeviceInterfacePath(UsbDevice device, UsbInterface intf)
        {
            // Example: device "/dev/bus/usb/001/002" with interface id 1 gives
            // "/dev/bus/usb/001/002#1", the key used in devices and deviceHandleMap.
            return $"{device.DeviceName}#{intf.Id}";
        }

        public static nint GetDeviceInterfaceHandle(UsbDevice device, UsbInterface intf)
        {
            // The device argument is not needed; the Java peer handle of the UsbInterface serves
            // as the native key.
            return intf.Handle;
        }

        /// <summary>
        /// Always records the handle-to-interface and handle-to-path maps. Returns a new handle
        /// only when the path is registered for the first time, and returns null when the path
        /// already exists or intf is null.
        /// </summary>
        public static SafeHandle AddDeviceInterface(UsbDevice device, UsbInterface intf)
        {
            IOObjectHandle handle = null;
            if (intf != null)
            {
                lock (syncObect)
                {
                    string id = GetDeviceInterfacePath(device, intf);
                    intfHandles[intf.Handle] = intf;
                    deviceHandleMap[intf.Handle] = id;
                    if (!devices.TryGetValue(id, out IUSBDeviceDescInfo info))
                    {
                        // ownsHandle is false, so disposing the handle never releases the
                        // interface's peer handle.
                        handle = new IOObjectHandle(intf.Handle, false);
                        info = new USBDeviceDescInfo(device, intf, handle, id);
                        devices.Add(id, info);
                    }
                }
            }

            return handle;
        }

        internal static SafeHandle GetDeviceHandle(UsbDevice device)
        {
            // Wraps the numeric device id as a pointer, the same key OnDeviceArrival puts in
            // deviceHandleMap.
            return new IOObjectHandle(new IntPtr(device.DeviceId), false);
        }

        public static SafeHandle GetDeviceHandle(String path)
        {
            var info = GetDeviceInfo(path);
            // Null when the path is null, empty or unknown.
            return (IOObjectHandle)info?.Handle;
        }

        public static bool GetDeviceExist(SafeHandle handle)
        {
            // Matches the raw value against both device-id keys and interface peer-handle keys.
            return deviceHandleMap.ContainsKey(handle.DangerousGetHandle());
        }

       /// <summary>
       /// A device name goes through the full removal and raises the event. Any other id, such as
       /// an interface path, is purged from the maps without an event, and a connection stored
       /// under it is closed.
       /// </summary>
       public static void RemoveDevice(string id)
        {
            if (deviceList.TryGetValue(id, out var device))
            {
                OnDeviceRemoved(device);
            }
            else
            {
                lock (syncObect)
                {
                    deviceList.Remove(id);
                    devices.Remove(id);
                    // ToList copies the matching keys first, because removing from a Dictionary
                    // while enumerating it throws.
                    foreach (var key in deviceHandleMap.Where(kv => kv.Value == id).Select(kv => kv.Key).ToList())
                    {
                        deviceHandleMap.Remove(key);
                        intfHandles.Remove(key);
                    }
                }
                // Called outside syncObect; RemoveInterface takes the connections lock itself.
                RemoveInterface(id);
            }
        }

        internal static UsbDevice GetDevice(String id)
        {
            // Returns null for an unknown id, including interface paths, which are never stored in
            // deviceList.
            deviceList.TryGetValue(id, out var device);
            return device;
        }

        public static string GetDeviceId(SafeHandle handle)
        {
            lock (syncObect)
            {
                // Null when the handle value has no entry.
                deviceHandleMap.TryGetValue(handle.DangerousGetHandle(), out var id);
                return id;
            }
        }

        /// <summary>
        /// 返回 Usb设备描述
        /// </summary>
        /// <param name="path">设备编号</param>
        /// <returns></returns>
        public static IUSBDeviceDescInfo GetDeviceInfo(string path)
        {
            IUSBDeviceDescInfo info = null;
            // A null or empty path returns null without taking the lock.
            if (!string.IsNullOrEmpty(path))
            {
                lock (syncObect)
                {
                    devices.TryGetValue(path, out info);
                }
            }
            return info;
        }

        /// <summary>
        /// 返回 Usb设备描述
        /// </summary>
        /// <param name="handle">设备编号</param>
        /// <returns></returns>
        public static IUSBDeviceDescInfo GetDeviceInfo(SafeHandle handle)
        {
            // Handle to path to description; an unmapped handle yields a null path, which the
            // overload treats as not found.
            return GetDeviceInfo(GetDeviceId(handle));
        }

        private static void OnDeviceArrival(UsbDevice device)
        {
            // Keyed by device name, so a repeated arrival overwrites the earlier entries instead
            // of adding duplicates.
            string path = device.DeviceName;
            IUSBDeviceDescInfo info = null;

            lock (syncObect)
            {
                deviceList[path] = device;
                // Lets GetDeviceId and GetDeviceInfo resolve handles made by
                // GetDeviceHandle(UsbDevice) or the device enumerator.
                deviceHandleMap[new IntPtr(device.DeviceId)] = path;
                info = new USBDeviceDescInfo(device);
                devices[path] = info;
            }

            // Raised after the lock is released, and the new entry is already stored, so handlers
            // that call the lookup methods find it.
            OnDeviceArrival(info);
        }

        private static void OnDeviceRemoved(UsbDevice device)
        {
            string path = device.DeviceName;
            IUSBDeviceDescInfo info = null;

            lock (syncObect)
            {
                deviceList.Remove(path);

                // The entry registered under the device name is removed, along with interface
                // entries keyed "name#id" in devices, deviceHandleMap and intfHandles.
                devices.Remove(path, out info);
                // The "#" in the prefix keeps siblings apart: removing "a/1" drops "a/1#0" but
                // leaves "a/10#0".
                foreach (var key in devices.Keys.Where(k => k.StartsWith(path + "#")).ToList())
                {
                    devices.Remove(key);
                }
                foreach (var key in deviceHandleMap.Where(kv => kv.Value != null && kv.Value.StartsWith(path + "#")).Select(kv => kv.Key).ToList())
                {
                    deviceHandleMap.Remove(key);
                    intfHandles.Remove(key);
                }
                deviceHandleMap.Remove(new IntPtr(device.DeviceId));
                intfHandles.Remove(new IntPtr(device.DeviceId));
            }

            // Closes and drops the device's connection, whose key is the device name.
            RemoveInterface(path);

            // info is null when no entry existed under the name, so a second detach for the same
            // device raises no event.
            if (info != null)
            {
                OnDeviceRemoved(info);
            }
        }

        private static void OnDeviceArrival(IUSBDeviceDescInfo usbInfo)
        {
            OnUsbChanged(usbInfo, true);
        }

        private static void OnDeviceRemoved(IUSBDeviceDescInfo usbInfo)
        {
            OnUsbChanged(usbInfo, false);
        }

        /// <summary>
        /// Usb设备变化触发事件
        /// </summary>
        /// <param name="info">Usb设备描述</param>
        /// <param name="isArrival">true:插入 false:拔出</param>
        private static void OnUsbChanged(IUSBDeviceDescInfo info, bool isArrival)
        {
            // Event subscribers run first, then the callback; both get the same arrival flag.
            UsbChanged?.Invoke(info, isArrival);

            if (notification != null)
            {
                // Arrival maps to Succeed and removal to DeviceNotThere. info is never null here
                // because arrivals build it and removals check it first.
                notification(new EnumDevNodeInfo(info.Handle, info.Id, info.ClassGuid, isArrival ? DevNodeStatus.Succeed : DevNodeStatus.DeviceNotThere), isArrival);
            }
        }

        /// <summary>
        /// 获取Usb连接对象
        /// </summary>
        /// <param name="path">Usb设备编号</param>
        /// <returns></returns>
        public static IUSBIOInterface GetIOInterface(string path)
        {
            // Only device names resolve; an interface path returns null.
            var device = GetDevice(path);
          
            if(device != null)
            {
                return GetIOInterface(device);
            }
            return null;
        }

        /// <summary>
        /// Creates one AndroidUsbInterface per device name on first use and returns the same one
        /// until RemoveInterface closes and drops it.
        /// </summary>
        private static IUSBIOInterface GetIOInterface(UsbDevice device)
        {
            AndroidUsbInterface ioInterface = null;
            // Locking the dictionary itself keeps connection creation and removal from racing
            // across threads.
            lock (connections)
            {
                var key = device.DeviceName;
                if (!connections.TryGetValue(key, out ioInterface))
                {
                    ioInterface = new AndroidUsbInterface(device);
                    connections.Add(key, ioInterface);
                }
            }

            return ioInterface;
        }

        public static void RemoveInterface(string path)
        {
            lock (connections)
            {
                // Closes before removing, so the connection is closed once it leaves the
                // dictionary.
                if (connections.TryGetValue(path, out var conn))
                {
                    conn.Close();
                    connections.Remove(path);
                }
            }
        }

        /// <summary>
        /// 请求Usb连接
        /// </summary>
        /// <param name="device"></param>
        public static void RequestDevicePermission(UsbDevice device, Activity newactivity)
        {
            // The monitor's context is the fallback only when that context is an Activity.
            if (newactivity == null)
            {
                newactivity = context as Activity;
            }
            // Posted to the UI thread. With UpdateCurrent, an existing PendingIntent with request
            // code 0 and the same action gets new extras instead of a second one being created.
            newactivity.RunOnUiThread(() =>
            {
                PendingIntent permissionIntent = PendingIntent.GetBroadcast(
                newactivity, 0, new Intent(ACTION_USB_PERMISSION),
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);

                // The user's answer arrives later as an ACTION_USB_PERMISSION broadcast to
                // UsbBroadcastReceiver.
                manager.RequestPermission(device, permissionIntent);


            });
        }

        public static bool IsDeviceExists(string deviceId)
        {
            // A device counts as existing when the id derived from its name is positive and is that
            // of an attached device; the id comes from UsbDevice.GetDeviceId.
            int id = UsbDevice.GetDeviceId(deviceId);
            lock (syncObect)
                return id > 0 && deviceList.Values.Any(d => d.DeviceId == id);
        }

        public static string GetParentId(string deviceId)
        {
            // Treats the id as a file path. Example: "/dev/bus/usb/001/002" gives
            // "/dev/bus/usb/001", and so does "/dev/bus/usb/001/002#1"; a null id gives null.
            return Path.GetDirectoryName(deviceId);
        }

        public static SafeHandle GetParent(SafeHandle handle)
        {
            // The parent's name is turned into a numeric id and wrapped as a non-owning handle,
            // without a check that such a device is attached.
            var parentId = GetParentId(GetDeviceId(handle));
            if (!string.IsNullOrEmpty(parentId))
            {
                var id = UsbDevice.GetDeviceId(parentId);
                return new IOObjectHandle(new IntPtr(id), false);
            }

            // Null when the handle is unmapped or the path has no parent directory.
            return null;
        }

        private static void CleanLostDevices()
        {
            // Collected first because OnDeviceRemoved changes deviceList, which cannot change
            // while it is being enumerated.
            var lostDevs = new Dictionary<string, UsbDevice>();
            foreach(var kv in deviceList)
            {
                // The manager's live list is keyed by device name, the same key as deviceList.
                if(!manager.DeviceList.ContainsKey(kv.Key))
                {
                    lostDevs.TryAdd(kv.Key, kv.Value);
                }
            }

            foreach(var kv in lostDevs)
            {
                // Each lost device raises a removal event, just as a detach broadcast would.
                OnDeviceRemoved(kv.Value);
            }
        }

        public static USBConnectionStatus GetDeviceNodeConnectionStatus(string deviceId)
        {
            // Stale records are removed first, so listeners hear about lost devices during the
            // query; deviceId must be a device name to match.
            CleanLostDevices();
            if(manager.DeviceList.ContainsKey(deviceId))
            {
                return USBConnectionStatus.DeviceConnected;
            }

            return USBConnectionStatus.NoDeviceConnected;
        }

        public static IEnumerable<IEnumDevNodeInfo> SetupEnumClassDevs(Guid guid, string enumerator, Boolean exclude_not_present)
        {
            // Enumeration reads the manager's device list when GetEnumerator is called, not here.
            return new DevNodeInfoEnumerable(Manager);
        }

        public static IEnumerable<IEnumDevNodeInfo> SetupEnumDeviceInterfaces(Guid guid, string enumerator, Boolean exclude_not_present, Boolean exclude_removed, Boolean active_only)
        {
            // Yields at most one interface per device, picked by the rules in the enumerator's
            // MoveNext.
            return new DevNodeInterfaceInfoEnumerable(Manager, guid);
        }

        /// <summary>
        /// Set by Init and reset by Cleanup; it is not cleared by StopMonitor.
        /// </summary>
        private static bool inited;

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public static UsbManager Manager { get { return manager; } }
    }

    /// <summary>
    /// Yields one node per attached device, with a fresh snapshot for each GetEnumerator call.
    /// </summary>
    internal class DevNodeInfoEnumerable : IEnumerable<EnumDevNodeInfo>
    {
        private UsbManager manager;

        public DevNodeInfoEnumerable(UsbManager manager)
        {
            this.manager = manager;
        }

        public IEnumerator<EnumDevNodeInfo> GetEnumerator()
        {
            return new Enumerator(manager);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(manager);
        }

        private class Enumerator : IEnumerator<EnumDevNodeInfo>
        {
            private UsbManager manager;

            private int index = -1;

            private UsbDevice current = null;

            private List<UsbDevice> devices;

            public Enumerator(UsbManager manager)
            {
                this.manager = manager;
                // The snapshot keeps the enumeration steady even if devices attach or detach
                // during it.
                devices = new List<UsbDevice>(manager.DeviceList.Values);
            }

            public void Dispose()
            {
            }

            object System.Collections.IEnumerator.Current { get { return this.Current; } }

            public EnumDevNodeInfo Current
            {
                get
                {
                    if (current != null)
                    {
                        // A new object is built on each read; the handle holds the numeric device
                        // id, the path is the device name and the class GUID is empty.
                        return new EnumDevNodeInfo(new IOObjectHandle(new IntPtr(current.DeviceId), false), current.DeviceName, Guid.Empty, DevNodeStatus.Succeed);
                    }      

                    // Null before the first MoveNext and after the end.
                    return null;
                }
            }

            /// <summary>
            /// Skips null entries; for example, a snapshot of [A, null, B] yields A, then B, then
            /// false.
            /// </summary>
            public bool MoveNext()
            {
                current = null;
                ++index;
                while (index < devices.Count)
                {
                    var device = devices[index];
                    if (device != null)
                    {
                        current = device;
                        break;
                    }
           
                    ++index;
                }

                return current != null;
            }

            public void Reset()
            {
                // current is left as it is, but the next MoveNext clears it before scanning.
                index = -1;
            }
        }
    }

    /// <summary>
    /// Matches interfaces by class, subclass, protocol and endpoint count, chosen by the class
    /// GUID.
    /// </summary>
    internal class DevNodeInterfaceInfoEnumerable : IEnumerable<EnumDevNodeInfo>
    {
        private UsbManager manager;
        private Guid classGuid;

        public DevNodeInterfaceInfoEnumerable(UsbManager manager) : this(manager, Guid.Empty)
        {
             
        }

        public DevNodeInterfaceInfoEnumerable(UsbManager manager, Guid classGuid)
        {
            this.manager = manager;
            this.classGuid = classGuid;
        }

        public IEnumerator<EnumDevNodeInfo> GetEnumerator()
        {
            return new Enumerator(manager, classGuid);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(manager, classGuid);
        }

        private class Enumerator : IEnumerator<EnumDevNodeInfo>
        {
            private UsbManager manager;
            private Guid classGuid;

            /// <summary>
            /// index is the device position and index2 the interface position inside that device;
            /// index2 persists between calls and is reset to -1 whenever a device finishes.
            /// </summary>
            private int index = -1,  index2 = -1;
            UsbDevice[] devices;

            private EnumDevNodeInfo current = null;

            public Enumerator(UsbManager manager, Guid classGuid)
            {
                this.manager = manager;
                this.classGuid = classGuid;
                // A snapshot taken once per enumerator.
                devices = manager.DeviceList.Values.ToArray();
            }

            public void Dispose()
            {
            }

            object System.Collections.IEnumerator.Current { get { return this.Current; } }

            public EnumDevNodeInfo Current
            {
                get
                {
                    return this.current;
                }
            }

            public bool MoveNext()
            {
                bool bRet = false;
                current = null;
                // Each call moves to the next device, so after a match the rest of that device's
                // interfaces are skipped. Example: a match on interface 0 of device 0 is followed
                // by a scan starting at device 1, interface 0.
                ++index;
                while (index < devices.Length)
                {
                    // Moves index2 from -1 to 0, so each device's scan starts at its first
                    // interface.
                    ++index2;
                    var device = devices[index];
                    if (device != null)
                    {
                        UsbInterface intf = null;

                        for (; index2 < device.InterfaceCount; ++index2)
                        {
                            intf = device.GetInterface(index2);

                            // 根据Android手机相关保护，先硬编码 为后续传入classGuid做准备
                            int interfaceClass = (int)intf.InterfaceClass;
                            int interfaceSubClass = (int)intf.InterfaceSubclass;
                            int protocol = intf.InterfaceProtocol;
                            int endpointCount = intf.EndpointCount;

                            // The rules are fixed in code; a GUID matching none of the branches
                            // never sets bRet, so nothing is yielded.
                            if (classGuid == DeviceClassGuids.GUID_DEVINTERCLASS_WPD)
                            {
                                // iOS第一步
                                if (interfaceClass == 0x06 && interfaceSubClass == 0x01 && protocol == 0x01)
                                {
                                    bRet = true;
                                    break;
                                }
                                // iOS第二步
                                if (interfaceClass == 0xFF && interfaceSubClass == 0xFF && protocol == 0x00)
                                 {
                                     bRet = true;
                                     break;
                                 }
                            }
                            else if (classGuid == DeviceClassGuids.AndroidUSBClassId || classGuid == DeviceClassGuids.AndroidWinUSBClassId)
                            {
                                // This rule also requires exactly two endpoints, as the two iOS
                                // class rules below do.
                                if (endpointCount == 2 && interfaceClass == 0xFF && interfaceSubClass == 0x42 && protocol == 0x01)
                                {
                                    bRet = true;
                                    break;
                                }
                            }
                            else if (classGuid == DeviceClassGuids.IOSUSBInterfaceId)
                            {
                                if (endpointCount == 2 && interfaceClass == 0xFF && interfaceSubClass == 0xFE && protocol == 0x02)
                                {
                                    bRet = true;
                                    break;
                                }
                            }
                            else if (classGuid == DeviceClassGuids.IOSUSBClassId)
                            {
                                if (endpointCount == 2 && interfaceClass == 0x08 && interfaceSubClass == 0x06 && protocol == 0x50)
                                {
                                    bRet = true;
                                    break;
                                }
                            }
                            else if(classGuid == DeviceClassGuids.UsbHubClassId)
                            {
                                // A hub interface matches on the class code alone.
                                if(interfaceClass==0x09)
                                {
                                    bRet = true;
                                    break;
                                }
                            }
                            
                        }
                        // The break leaves intf as the matched interface, whose handle and
                        // "name#id" path describe the yielded node.
                        if (bRet)//返回第一个不为空的interface
                        {
                            // After a break index2 is still inside the range, so it is reset and
                            // the next device starts fresh.
                            if (index2 < device.InterfaceCount) index2 = -1;
                            current = new EnumDevNodeInfo(
                                new IOObjectHandle(AndroidUsbNotifier.GetDeviceInterfaceHandle(device, intf), false),
                                AndroidUsbNotifier.GetDeviceInterfacePath(device, intf),
                                classGuid, DevNodeStatus.Succeed);
                            break;
                        }

                        // No match on this device, so the next device also starts at interface 0.
                        index2 = -1;
                    }

                    ++index;
                }

                // False once every device has been scanned without a match.
                return bRet;
            }

            public void Reset()
            {
                // current is cleared too, so Current returns null until MoveNext finds a match.
                index = -1;
                current = null;
            }            
        }
    }

    /// <summary>
    /// Wraps identifiers such as device ids and Java peer handles. A value of 0 or -1 counts as
    /// invalid, and ReleaseHandle frees nothing, so disposal never affects the underlying object.
    /// </summary>
    internal class IOObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// SafeHandle types need a parameterless constructor when the marshaller creates them.
        /// </summary>
        private IOObjectHandle() : base(false)
        {
        }

        public IOObjectHandle(IntPtr preexistingHandle, Boolean ownsHandle) : base(ownsHandle)
        {
            // Stores the value as given; ownership depends only on the ownsHandle argument.
            this.SetHandle(preexistingHandle);
        }

        public void AddRef()
        {

        }

        protected override Boolean ReleaseHandle()
        {
            // Returning true reports success, since there is nothing to free.
            return true;
        }
    }
}
