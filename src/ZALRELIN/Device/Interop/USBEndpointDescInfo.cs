/*
 * Copies an Android UsbEndpoint's address, direction, polling interval, attribute bits and max
 * packet size into read-only properties. descriptorType and type are never assigned, so
 * DescriptorType reads 0 and Type reads the enum's zero value.
 */
using System;

namespace ZALRELIN.Device.Interop {
    internal class USBEndpointDescInfo : IUSBEndpointDescInfo {
        int descriptorType;
        int address;
        USBEndpointDirection direction;
        USBEndpointType type;
        int attributes;
        int maxPacketSize;
        int interval;

        public int DescriptorType {
            get { return descriptorType; }
        }

        public int Address {
            get { return address; }
        }

        public USBEndpointDirection Direction {
            get { return direction; }
        }

        public USBEndpointType Type {
            get { return type; }
        }

        public int Attributes {
            get { return attributes; }
        }

        public int MaxPacketSize {
            get { return maxPacketSize; }
        }

        public int Interval {
            get { return interval; }
        }

        public USBEndpointDescInfo(global::Android.Hardware.Usb.UsbEndpoint ep) {
            address = (int)ep.Address;
            // The cast keeps Android's numeric direction constant unchanged, so
            // USBEndpointDirection members are compared against Android's values.
            direction = (USBEndpointDirection)ep.Direction;
            interval = ep.Interval;
            attributes = ep.Attributes;
            maxPacketSize = ep.MaxPacketSize;
        }
    }
}
