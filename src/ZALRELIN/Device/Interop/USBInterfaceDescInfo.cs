/*
 * Builds a read-only interface record from an Android UsbInterface, with one endpoint record per
 * endpoint. ClassGuid derives a device class guid from the class, subclass and protocol triple,
 * with an endpoint-count check for two of the cases. locationID, clientClass and descriptorType
 * are never assigned here, so LocationID reads 0 and ClientClass reads null.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Interop {
    internal class USBInterfaceDescInfo : IUSBInterfaceDescInfo {
        IList<IUSBEndpointDescInfo> endPoints;
        byte descriptorType;
        byte interfaceNumber;
        byte alternateSetting;
        byte numEndpoints;
        byte interfaceClass;
        byte interfaceSubClass;
        byte interfaceProtocol;
        byte iinterface;
        string interfaceName;
        string clientClass;
        int locationID;

        public int Number {
            get { return interfaceNumber; }
        }

        public int AlternateSetting {
            get { return alternateSetting; }
        }

        public int NumEndpoints {
            get { return numEndpoints; }
        }

        public int InterfaceClass {
            get { return interfaceClass; }
        }

        public int InterfaceSubClass {
            get { return interfaceSubClass; }
        }

        public int InterfaceProtocol {
            get { return interfaceProtocol; }
        }

        public int iInterface {
            get { return iinterface; }
        }

        public string InterfaceName {
            get { return interfaceName; }
        }

        public int LocationID {
            get { return locationID; }
        }

        public string ClientClass {
            get { return clientClass; }
        }

        public ICollection<IUSBEndpointDescInfo> Endpoints {
            get { return endPoints; }
        }

        public Guid ClassGuid {
            get
            {
                // Any combination not matched below returns Guid.Empty. For example,
                // 0xFF/0x42/0x01 with three endpoints gets no guid, while the same triple with
                // exactly two endpoints maps to the Android guid.
                var guid = Guid.Empty;
                switch(interfaceClass)
                {
                    // base class 0x06 and subclass 0x01 and protocol 0x01(基类转换机制的图像设备类，设备协议标志)
                    case 0x06:
                        if (interfaceSubClass == 0x01 && interfaceProtocol == 0x01) {
                            guid = DeviceClassGuids.GUID_DEVINTERCLASS_WPD;
                        }
                        break;
                    // (集线器类)
                    case 0x09:
                        // Hub class maps regardless of subclass, protocol or endpoint count.
                        guid = (DeviceClassGuids.UsbHubClassId);
                        break;
                    // (生产专商属的设备类型)
                    case 0xFF:
                        if (interfaceSubClass == 0x42 && interfaceProtocol == 0x1) {
                            //Android
                            if (numEndpoints == 2) {
                                guid = (DeviceClassGuids.AndroidUSBClassId);
                            }
                        } else if (interfaceSubClass == 0xFE && interfaceProtocol == 0x2) {
                            //iOS
                            if (numEndpoints == 2) {
                                guid = (DeviceClassGuids.IOSUSBInterfaceId);
                            }
                        } else if (interfaceSubClass == 0xff && interfaceProtocol == 0x0) {
                            // Unlike the Android and iOS cases, this triple maps to WPD without
                            // checking the endpoint count.
                            guid = (DeviceClassGuids.GUID_DEVINTERCLASS_WPD);
                        }
                        break;
                }

                return guid;
            }
        }

        public USBInterfaceDescInfo(global::Android.Hardware.Usb.UsbInterface desc) {
            endPoints = new List<IUSBEndpointDescInfo>();
            this.interfaceName = desc.Name;
            // Both iinterface and interfaceNumber take the interface id, so iInterface and Number
            // always report the same value.
            this.iinterface = (byte)desc.Id;
            this.alternateSetting = (byte)desc.AlternateSetting;
            this.interfaceNumber = (byte)desc.Id;
            this.interfaceClass = (byte)desc.InterfaceClass;
            this.interfaceSubClass = (byte)desc.InterfaceSubclass;
            this.interfaceProtocol = (byte)desc.InterfaceProtocol;
            // Truncated to a byte; ClassGuid compares this count against exactly 2.
            this.numEndpoints = (byte)desc.EndpointCount;
            for (int i = 0; i < desc.EndpointCount; i++) {
                var endpoint = new USBEndpointDescInfo(desc.GetEndpoint(i));
                this.Endpoints.Add(endpoint);
            }
        }
    }
}
