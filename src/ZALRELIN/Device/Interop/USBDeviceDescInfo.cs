/*
 * Describes a USB device, built from one of three sources: a property dictionary whose keys
 * include idVendor and bcdUSB, an Android UsbDevice together with all of its interfaces, or an
 * Android UsbDevice paired with one chosen interface. Fields are written only by the constructors,
 * and the getters widen the byte fields to int. Dispose closes the held SafeHandle and clears it.
 * deviceIsHub, numberOfOpenPipes and connectionStatus are never assigned and keep their defaults,
 * and the Android constructors also leave bcdUSB, maxPacketSize0 and bcdDevice at zero.
 */
using System;
using System.IO;
using ZALRELIN.Device.Interop.Android;
using ZALRELIN.Serialization;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop {

    internal class USBDeviceDescInfo : IUSBDeviceDescInfo, IDisposable {
        private SafeHandle handle;
        /// <summary>
        /// The dictionary constructor keeps this list empty, and both Android constructors replace
        /// it with a new list.
        /// </summary>
        protected IList<IUSBInterfaceDescInfo> interfaces = new List<IUSBInterfaceDescInfo>();
        string id;
        string name;
        string manufacturer;
        string product;
        string serialNumber;
        ushort bcdUSB;
        byte deviceClass;
        byte deviceSubClass;
        byte deviceProtocol;
        byte maxPacketSize0;
        int idVendor;
        int idProduct;
        int bcdDevice;
        byte iManufacturer;
        byte iProduct;
        byte iSerialNumber;
        byte numConfigurations;
        int locationID;
        int address;
        int portNum;
        bool deviceIsHub;
        int numberOfOpenPipes;
        string className;
        string clientClass;
        /// <summary>
        /// Only the constructor that walks all Android interfaces sets this; the other constructors
        /// leave it as Guid.Empty.
        /// </summary>
        Guid classGuid;
        USBConnectionStatus connectionStatus;
        USBConnectionSpeed speed;
        bool supportsIPhoneOS;
        bool builtIn;
        bool nonRemovable;
        Dictionary<string, object> plugInTypes;

        public USBDeviceDescInfo(SafeHandle handle, string path, string name, string className, NSDictionary properties) {
            this.handle = handle;
            this.id = path;
            this.name = name;
            this.className = className;
            // With null properties, every field except handle, id, name and className keeps its
            // default value.
            if (properties != null) {
                // A missing key yields the default given here. The byte casts keep only the low 8
                // bits, so 0x1FF would become 0xFF.
                this.locationID = properties.TryGetValue("locationID", 0);
                this.manufacturer = properties.TryGetString("USB Vendor Name");
                this.product = properties.TryGetString("USB Product Name");
                this.serialNumber = properties.TryGetString("USB Serial Number");
                this.iManufacturer = (byte)properties.TryGetValue("iManufacturer", 0);
                this.iProduct = (byte)properties.TryGetValue("iProduct", 0);
                this.iSerialNumber = (byte)properties.TryGetValue("iSerialNumber", 0);
                this.idProduct = properties.TryGetValue("idProduct", 0);
                this.idVendor = properties.TryGetValue("idVendor", 0);
                this.deviceClass = (byte)properties.TryGetValue("bDeviceClass", 0);
                this.deviceSubClass = (byte)properties.TryGetValue("bDeviceSubClass", 0);
                this.deviceProtocol = (byte)properties.TryGetValue("bDeviceProtocol", 0);
                // -1 marks a missing key. When PortNum is absent, the port falls back to the USB
                // Address value, for example 5, or to -1 when that key is also missing.
                this.portNum = properties.TryGetValue("PortNum", -1);
                this.address = properties.TryGetValue("USB Address", -1);
                if (this.PortNum < 0) this.portNum = this.address;
                this.clientClass = properties.TryGetValue("IOUserClientClass", string.Empty);
                this.speed = (USBConnectionSpeed)properties.TryGetValue("Device Speed", 0);
                this.bcdDevice = properties.TryGetValue("bcdDevice", 0);
                // bcdUSB is kept as a full 16-bit value, so 0x0200 stays 0x0200.
                this.bcdUSB = (ushort)properties.TryGetValue("bcdUSB", 0);
                this.maxPacketSize0 = (byte)properties.TryGetValue("bMaxPacketSize0", 0);
                this.numConfigurations = (byte)properties.TryGetValue("bNumConfigurations", 0);
                this.plugInTypes = properties.TryGetValue<NSDictionary>("IOCFPlugInTypes", null);
                this.supportsIPhoneOS = properties.TryGetValue("SupportsIPhoneOS", false);
                this.builtIn = properties.TryGetValue("Built-In", false);
                // True only when the value equals "yes" in any letter case; a missing key or any
                // other text gives false.
                this.nonRemovable = string.Equals(properties.TryGetValue("non-removable", string.Empty), "yes", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Clears the field before closing, so a second Dispose finds null and closes nothing
        /// twice; Handle reads null afterwards.
        /// </summary>
        void Dispose(bool disposing)
        {
            var safeHandle = handle;
            if(safeHandle != null)
            {
                handle = null;
                safeHandle.Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string Id {
            get { return this.id; }
        }

        public string Name {
            get { return this.name; }
        }

        public SafeHandle Handle {
            get { return this.handle; }
        }

        public string Manufacturer {
            get { return this.manufacturer; }
        }

        public string Product {
            get { return this.product; }
        }

        public string SerialNumber {
            get { return this.serialNumber; }
        }

        public int BCDUSB {
            get { return this.bcdUSB; }
        }

        public int DeviceClass {
            get { return this.deviceClass; }
        }

        public int DeviceSubClass {
            get { return this.deviceSubClass; }
        }

        public int DeviceProtocol {
            get { return this.deviceProtocol; }
        }

        public int MaxPacketSize0 {
            get { return this.maxPacketSize0; }
        }

        public int IdVendor {
            get { return this.idVendor; }
        }

        public int IdProduct {
            get { return this.idProduct; }
        }

        public int BCDDevice {
            get { return this.bcdDevice; }
        }

        public int IManufacturer {
            get { return this.iManufacturer; }
        }

        public int IProduct {
            get { return this.iProduct; }
        }

        public int ISerialNumber {
            get { return this.iSerialNumber; }
        }

        public int NumConfigurations {
            get { return this.numConfigurations; }
        }

        public int LocationID {
            get { return this.locationID; }
        }

        public int Address {
            get { return this.address; }
        }

        public int PortNum {
            get { return this.portNum; }
        }

        public bool DeviceIsHub {
            get { return this.deviceIsHub; }
        }

        public int NumberOfOpenPipes {
            get { return this.numberOfOpenPipes; }
        }

        public string ClientClass {
            get { return this.clientClass; }
        }

        public Guid ClassGuid {
            get { return this.classGuid; }
        }

        public USBConnectionStatus ConnectionStatus {
            get { return this.connectionStatus; }
        }

        public USBConnectionSpeed Speed {
            get { return this.speed; }
        }

        public bool SupportsIPhoneOS {
            get { return this.supportsIPhoneOS; }
        }

        public bool BuiltIn {
            get { return this.builtIn; }
        }

        public bool NonRemovable {
            get { return this.nonRemovable; }
        }

        public ICollection<IUSBInterfaceDescInfo> Interfaces {
            get { return interfaces; }
        }

        /// <summary>
        /// Builds the description and one interface entry per Android interface of the device. The
        /// device's class guid is its interfaces' class: an Android or iOS one before WPD.
        /// </summary>
        public USBDeviceDescInfo(global::Android.Hardware.Usb.UsbDevice device) {
            // This constructor never sets name, so Name stays null for descriptions built from a
            // UsbDevice alone.
            interfaces = new List<IUSBInterfaceDescInfo>();

            // Wraps the device's numeric id as the handle value instead of a native pointer.
            handle = new Android.IOObjectHandle(new IntPtr(device.DeviceId), false);
            id = device.DeviceName;
            if (device != null) {
                locationID = device.DeviceId;
                manufacturer = StringUtils.SafeTrim(device.ManufacturerName);
                product = StringUtils.SafeTrim(device.ProductName);
                serialNumber = StringUtils.SafeTrim(device.SerialNumber);
                idProduct = device.ProductId;
                idVendor = device.VendorId;
                deviceClass = (byte)device.DeviceClass;
                deviceSubClass = (byte)device.DeviceSubclass;
                deviceProtocol = (byte)device.DeviceProtocol;
                // Parses the last path segment of DeviceName, so "/dev/bus/usb/001/007" gives 7. A
                // segment that is not a number leaves portNum at 0, because TryParse writes 0 on
                // failure.
                int.TryParse(Path.GetFileName(device.DeviceName), out portNum);
                this.address = PortNum;
                // The Java class simple name of the UsbDevice object, not a value read from the
                // USB descriptor.
                clientClass = device.Class.SimpleName;
                numConfigurations = (byte)device.ConfigurationCount;
                for (int j = 0; j < device.InterfaceCount; j++) {
                    var iface = device.GetInterface(j);
                    this.Interfaces.Add(new USBInterfaceDescInfo(iface));
                    // Index j is valid because the list started empty and each pass adds exactly
                    // one entry.
                    var guid = this.interfaces[j].ClassGuid;
                    // The first non-empty guid wins, but a WPD guid can still be replaced by a
                    // later non-empty one. Interfaces [WPD, iOS] end as iOS, while [iOS, WPD] stay
                    // iOS.
                    if (guid != Guid.Empty && (classGuid == Guid.Empty || classGuid == DeviceClassGuids.GUID_DEVINTERCLASS_WPD)) classGuid = guid;
                }
            }
        }

        /// <summary>
        /// Describes one interface of the device: class, subclass and protocol come from intf, not
        /// from the device. The interface list stays empty and classGuid stays Guid.Empty, and id
        /// is the path passed in.
        /// </summary>
        public USBDeviceDescInfo(global::Android.Hardware.Usb.UsbDevice device, global::Android.Hardware.Usb.UsbInterface intf, Android.IOObjectHandle handle, string path) {
            interfaces = new List<IUSBInterfaceDescInfo>();

            this.handle = handle;
            id = path;
            if (device != null) {
                locationID = device.DeviceId;
                manufacturer = StringUtils.SafeTrim(device.ManufacturerName);
                product = StringUtils.SafeTrim(device.ProductName);
                serialNumber = StringUtils.SafeTrim(device.SerialNumber);
                idProduct = device.ProductId;
                idVendor = device.VendorId;
                deviceClass = (byte)intf.InterfaceClass;
                deviceSubClass = (byte)intf.InterfaceSubclass;
                deviceProtocol = (byte)intf.InterfaceProtocol;
                portNum = -1;
                this.address = -1;
                // Both values were just set to -1, so the port stays -1.
                if (this.PortNum < 0) this.portNum = this.address;
                clientClass = device.Class.SimpleName;
                numConfigurations = (byte)device.ConfigurationCount;
            }
        }

    }

}
