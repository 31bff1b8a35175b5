using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    internal static partial class DeviceHelper
    {
        /// <summary>
        /// Describes the interface a handle stands for: on Android an interface handle is the
        /// handle of its UsbInterface object. Null for a handle that names no interface.
        /// </summary>
        internal static IUSBInterfaceDescInfo GetDeviceNodeInterfaceInfo(SafeHandle handle)
        {
            var intf = Java.Lang.Object.GetObject<global::Android.Hardware.Usb.UsbInterface>(handle.DangerousGetHandle(), global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            return intf != null ? new USBInterfaceDescInfo(intf) : null;
        }
    }
}
