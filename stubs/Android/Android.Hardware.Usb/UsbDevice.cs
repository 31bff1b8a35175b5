// Stand-in for android.hardware.usb.UsbDevice: a device on the phone's USB host port, made by the
// caller that plays the plugged-in device. Its raw descriptors (device, one configuration with
// its interfaces and endpoints, then the strings in index order) are built from what it is given;
// the stand-in connection reads and answers from them.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;

namespace Android.Hardware.Usb
{
    public class UsbDevice : Java.Lang.Object, IParcelable
    {
        readonly UsbInterface[] interfaces;
        readonly List<byte[]> strings = new List<byte[]>();
        byte[] deviceDescriptor;
        byte[] configuration;

        public UsbDevice(string deviceName, int vendorId, int productId, UsbClass deviceClass, int deviceSubclass, int deviceProtocol,
            string manufacturerName, string productName, string serialNumber, params UsbInterface[] interfaces)
        {
            DeviceName = deviceName;
            VendorId = vendorId;
            ProductId = productId;
            DeviceClass = deviceClass;
            DeviceSubclass = (UsbClass)deviceSubclass;
            DeviceProtocol = deviceProtocol;
            ManufacturerName = manufacturerName;
            ProductName = productName;
            SerialNumber = serialNumber;
            this.interfaces = interfaces;
            BuildDescriptors();
        }

        public string DeviceName { get; private set; }

        public int DeviceId
        {
            get { return GetDeviceId(DeviceName); }
        }

        public int VendorId { get; private set; }

        public int ProductId { get; private set; }

        public UsbClass DeviceClass { get; private set; }

        public UsbClass DeviceSubclass { get; private set; }

        public int DeviceProtocol { get; private set; }

        public string ManufacturerName { get; private set; }

        public string ProductName { get; private set; }

        public string SerialNumber { get; private set; }

        public int ConfigurationCount
        {
            get { return 1; }
        }

        public int InterfaceCount
        {
            get { return interfaces.Length; }
        }

        public UsbInterface GetInterface(int index)
        {
            return interfaces[index];
        }

        /// <summary>
        /// The id Android gives a device from its name "/dev/bus/usb/BUS/DEV": BUS * 1000 + DEV; 0
        /// for a name of another form.
        /// </summary>
        public static int GetDeviceId(string name)
        {
            Match m = Regex.Match(name ?? string.Empty, "^/dev/bus/usb/(\\d+)(?:/(\\d+))?");
            if (!m.Success)
            {
                return 0;
            }
            return int.Parse(m.Groups[1].Value) * 1000 + (m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
        }

        /// <summary>
        /// What a read of the device node gives: the device and configuration descriptors, then
        /// the string descriptors.
        /// </summary>
        internal byte[] RawDescriptors()
        {
            List<byte> raw = new List<byte>(deviceDescriptor);
            raw.AddRange(configuration);
            strings.ForEach(raw.AddRange);
            return raw.ToArray();
        }

        /// <summary>
        /// The descriptor a GET_DESCRIPTOR request names, or null.
        /// </summary>
        internal byte[] GetDescriptor(int type, int index)
        {
            switch (type)
            {
                case 1:
                    return index == 0 ? deviceDescriptor : null;
                case 2:
                    return index == 0 ? configuration : null;
                case 3:
                    return index < strings.Count ? strings[index] : null;
            }
            return null;
        }

        void BuildDescriptors()
        {
            // String 0 lists the languages: en-US.
            strings.Add(new byte[] { 4, 3, 0x09, 0x04 });
            byte iManufacturer = AddString(ManufacturerName);
            byte iProduct = AddString(ProductName);
            byte iSerial = AddString(SerialNumber);
            deviceDescriptor = new byte[] { 18, 1, 0x00, 0x02, (byte)DeviceClass, (byte)DeviceSubclass, (byte)DeviceProtocol, 64,
                (byte)VendorId, (byte)(VendorId >> 8), (byte)ProductId, (byte)(ProductId >> 8), 0, 0,
                iManufacturer, iProduct, iSerial, (byte)ConfigurationCount };

            List<byte> config = new List<byte> { 9, 2, 0, 0, (byte)interfaces.Length, 1, 0, 0x80, 250 };
            foreach (UsbInterface intf in interfaces)
            {
                config.AddRange(new byte[] { 9, 4, (byte)intf.Id, (byte)intf.AlternateSetting, (byte)intf.EndpointCount,
                    (byte)intf.InterfaceClass, (byte)intf.InterfaceSubclass, (byte)intf.InterfaceProtocol, 0 });
                for (int i = 0; i < intf.EndpointCount; i++)
                {
                    UsbEndpoint ep = intf.GetEndpoint(i);
                    config.AddRange(new byte[] { 7, 5, (byte)ep.Address, (byte)ep.Attributes,
                        (byte)ep.MaxPacketSize, (byte)(ep.MaxPacketSize >> 8), (byte)ep.Interval });
                }
            }
            config[2] = (byte)config.Count;
            config[3] = (byte)(config.Count >> 8);
            configuration = config.ToArray();
        }

        byte AddString(string text)
        {
            if (text == null)
            {
                return 0;
            }
            List<byte> descriptor = new List<byte> { 0, 3 };
            descriptor.AddRange(Encoding.Unicode.GetBytes(text));
            descriptor[0] = (byte)descriptor.Count;
            strings.Add(descriptor.ToArray());
            return (byte)(strings.Count - 1);
        }
    }
}
