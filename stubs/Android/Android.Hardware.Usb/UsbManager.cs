// Stand-in for android.hardware.usb.UsbManager, the phone's USB host service. The caller that
// plays the devices plugs them in and out with Attach and Detach, which broadcast the attach and
// detach intents in the service's Context; it answers permission requests as the stand-in's user
// (UserGrantsPermission), through the PendingIntent given.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Hardware.Usb
{
    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        readonly Context context;
        readonly Dictionary<string, UsbDevice> devices = new Dictionary<string, UsbDevice>();
        readonly HashSet<string> permitted = new HashSet<string>();

        internal UsbManager(Context context)
        {
            this.context = context;
            UserGrantsPermission = true;
        }

        /// <summary>
        /// What the user answers when asked for access to a device.
        /// </summary>
        public bool UserGrantsPermission { get; set; }

        /// <summary>
        /// A copy of the attached devices by name.
        /// </summary>
        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                lock (devices)
                {
                    return new Dictionary<string, UsbDevice>(devices);
                }
            }
        }

        public void Attach(UsbDevice device)
        {
            lock (devices)
            {
                devices[device.DeviceName] = device;
            }
            context.SendBroadcast(new Intent(ActionUsbDeviceAttached).PutExtra(ExtraDevice, device));
        }

        /// <summary>
        /// The permission ends with the device.
        /// </summary>
        public void Detach(UsbDevice device)
        {
            lock (devices)
            {
                devices.Remove(device.DeviceName);
                permitted.Remove(device.DeviceName);
            }
            context.SendBroadcast(new Intent(ActionUsbDeviceDetached).PutExtra(ExtraDevice, device));
        }

        public bool HasPermission(UsbDevice device)
        {
            lock (devices)
            {
                return permitted.Contains(device.DeviceName);
            }
        }

        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            bool granted;
            lock (devices)
            {
                granted = permitted.Contains(device.DeviceName) || (UserGrantsPermission && devices.ContainsKey(device.DeviceName));
                if (granted)
                {
                    permitted.Add(device.DeviceName);
                }
            }
            pi.Send(new Intent().PutExtra(ExtraDevice, device).PutExtra(ExtraPermissionGranted, granted));
        }

        /// <summary>
        /// Null for a device that is not attached or not permitted.
        /// </summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            lock (devices)
            {
                if (!devices.ContainsKey(device.DeviceName) || !permitted.Contains(device.DeviceName))
                {
                    return null;
                }
            }
            return new UsbDeviceConnection(device);
        }
    }
}
