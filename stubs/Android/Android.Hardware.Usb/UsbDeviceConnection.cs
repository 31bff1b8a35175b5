// Stand-in for android.hardware.usb.UsbDeviceConnection: an open device. Its file descriptor is
// a real one, on a temporary file that plays the device node and holds the device's raw
// descriptors; control transfers answer the standard GET_DESCRIPTOR request from them.
using System;
using System.IO;

namespace Android.Hardware.Usb
{
    public class UsbDeviceConnection : Java.Lang.Object
    {
        const int GetDescriptorRequest = 6;

        readonly UsbDevice device;
        FileStream node;

        internal UsbDeviceConnection(UsbDevice device)
        {
            this.device = device;
            node = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, FileOptions.DeleteOnClose);
            byte[] raw = device.RawDescriptors();
            node.Write(raw, 0, raw.Length);
            node.Flush();
        }

        /// <summary>
        /// -1 once closed.
        /// </summary>
        public int FileDescriptor
        {
            get { return node != null ? (int)node.SafeFileHandle.DangerousGetHandle() : -1; }
        }

        public void Close()
        {
            if (node != null)
            {
                node.Dispose();
                node = null;
            }
        }

        /// <summary>
        /// Returns the bytes moved, or -1 for a closed connection and for a request the device
        /// does not answer (anything but a standard device-to-host GET_DESCRIPTOR).
        /// </summary>
        public int ControlTransfer(UsbAddressing requestType, int request, int value, int index, byte[] buffer, int length, int timeout)
        {
            if (node == null || (int)requestType != (int)UsbAddressing.In || request != GetDescriptorRequest)
            {
                return -1;
            }
            byte[] descriptor = device.GetDescriptor(value >> 8, value & 0xFF);
            if (descriptor == null)
            {
                return -1;
            }
            int count = Math.Min(Math.Min(length, descriptor.Length), buffer.Length);
            Array.Copy(descriptor, buffer, count);
            return count;
        }
    }
}
