// Stand-in for usbmuxd's list of attached iPhones. A stand-in phone is a folder (see
// StandInIPhone); it is attached by Attach(folder) and leaves by Detach(udid). Start attaches
// each phone folder found in the folder the [iPhone] Folder setting names. The native backup
// tools (stubs/native/tools) are told of each phone that comes and goes, as usbmuxd would. The
// Apple USB service (stubs/native/androidappleservice) tells of the iPhones plugged into the phone
// the program runs on: the one of a UDID handed to it is the phone folder of that UDID in the
// folder the [iPhone] UsbFolder setting names; it leaves when the service lets it go.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.IOS.Protocols
{
    public static class DeviceListener
    {
        private static readonly DeviceList devices = new DeviceList();
        private static bool started;
        private static readonly UsbListener usbAttached = OnUsbAttached, usbDetached = Detach;

        public static event AMDeviceListChangeEventHandler Attached;

        public static event AMDeviceListChangeEventHandler Detached;

        public static DeviceList Devices
        {
            get { return devices; }
        }

        public static void Start()
        {
            string folder;
            lock (devices)
            {
                if (started)
                {
                    return;
                }
                started = true;
                folder = BaseConfig.Instance.GetSection("iPhone").ReadValue("Folder", string.Empty);
            }
            setDeviceListener(usbAttached, usbDetached);
            if (Directory.Exists(folder))
            {
                foreach (string phone in Directory.GetDirectories(folder))
                {
                    if (File.Exists(Path.Combine(phone, "Lockdown.plist")))
                    {
                        Attach(phone);
                    }
                }
            }
        }

        /// <summary>
        /// Plugs in the phone kept in folder; a phone already attached leaves first.
        /// </summary>
        public static AMDeviceId Attach(string folder)
        {
            AMDeviceId id = new AMDeviceId(new StandInIPhone(folder));
            Detach(id.PSN);
            lock (devices)
            {
                devices.Add(id);
            }
            AttachDevice(id.PSN, id.Phone.Folder);
            AMDeviceListChangeEventHandler handler = Attached;
            if (handler != null)
            {
                handler(new AMDeviceListChangeEventArgs(id));
            }
            return id;
        }

        public static void Detach(string udid)
        {
            AMDeviceId id = devices.FindDevice(udid);
            if (id == null)
            {
                return;
            }
            lock (devices)
            {
                devices.Remove(id);
            }
            DetachDevice(udid);
            AMDeviceListChangeEventHandler handler = Detached;
            if (handler != null)
            {
                handler(new AMDeviceListChangeEventArgs(id));
            }
        }

        private static void OnUsbAttached(string udid)
        {
            string folder = BaseConfig.Instance.GetSection("iPhone").ReadValue("UsbFolder", string.Empty);
            foreach (string phone in Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
            {
                if (File.Exists(Path.Combine(phone, "Lockdown.plist")) && StringComparer.OrdinalIgnoreCase.Equals(new StandInIPhone(phone).UDID, udid))
                {
                    Attach(phone);
                }
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UsbListener([MarshalAs(UnmanagedType.LPUTF8Str)] string udid);

        [DllImport("androidappleservice", CallingConvention = CallingConvention.Cdecl)]
        private static extern void setDeviceListener(UsbListener attached, UsbListener detached);

        [DllImport("tools", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AttachDevice([MarshalAs(UnmanagedType.LPUTF8Str)] string udid, [MarshalAs(UnmanagedType.LPUTF8Str)] string folder);

        [DllImport("tools", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DetachDevice([MarshalAs(UnmanagedType.LPUTF8Str)] string udid);

        public class DeviceList : List<AMDeviceId>
        {
            /// <summary>
            /// The attached device of that serial, ignoring case and trailing NULs; null if none.
            /// </summary>
            public AMDeviceId FindDevice(string psn)
            {
                lock (this)
                {
                    return this.Find(id => StringComparer.OrdinalIgnoreCase.Equals(id.PSN, psn.TrimEnd('\0')));
                }
            }
        }
    }
}
