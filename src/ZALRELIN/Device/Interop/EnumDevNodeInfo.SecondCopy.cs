/*
 * Read-only carriers for device enumeration results and USB endpoint descriptor values; none of
 * the types has a setter, so callers only read them. EnumDevInterfaceInfo reuses EnumDevNodeInfo's
 * storage for the handle, instance id and status, passes its interface guid into the class-guid
 * slot, and adds a device name and flags. The four-argument EnumDevNodeInfo constructor chains to
 * the five-argument one, supplying IntPtr.Zero as the reserved value.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    internal class EnumDevInterfaceInfo : EnumDevNodeInfo, IEnumDevInterfaceInfo, IEnumDevNodeInfo
    {
        string deviceName;
        int flags;
        /// <summary>
        /// The interfaceGuid argument is stored by the base class as its classGuid, so ClassGuid on
        /// an interface entry returns the interface guid.
        /// </summary>
        public EnumDevInterfaceInfo(SafeHandle handle, string id, Guid interfaceGuid, DevNodeStatus status, string deviceName, int flags)
            :base(handle,id,interfaceGuid,status)
        {
            this.deviceName = deviceName;
            this.flags = flags;
        }

        public string DeviceName
        {
            get { return deviceName; }
        }

        public int Flags
        {
            get { return flags; }
        }
    }

    internal class EnumDevNodeInfo : IEnumDevNodeInfo
    {
        string instanceId;
        /// <summary>
        /// Kept as the same SafeHandle reference and never closed here, so disposing it elsewhere
        /// also affects what Handle returns.
        /// </summary>
        SafeHandle handle;
        Guid classGuid;
        DevNodeStatus status;
        IntPtr reserved;

        /// <summary>
        /// Shorthand for callers with no reserved value; Reserved on such an instance reads
        /// IntPtr.Zero.
        /// </summary>
        public EnumDevNodeInfo(SafeHandle handle,string id,
            Guid classGuid,
            DevNodeStatus status
            ) : this(handle,id,classGuid,status,IntPtr.Zero)
        {
        }

        public EnumDevNodeInfo(SafeHandle handle, string id,
            Guid classGuid,
            DevNodeStatus status,
            IntPtr reserved)
        {
            this.instanceId = id;
            this.handle = handle;
            this.classGuid = classGuid;
            this.status = status;
            this.reserved = reserved;
        }

        public string InstanceId
        {
            get { return instanceId; }
        }

        public SafeHandle Handle
        {
            get { return handle; }
        }

        public Guid ClassGuid
        {
            get { return classGuid; }
        }

        /// <summary>
        /// Gets a value reserved for system use.
        /// </summary>
        public IntPtr Reserved
        {
            get { return reserved; }
        }

        public DevNodeStatus Status
        {
            get { return status; }
        }
    }

    /// <summary>
    /// Exposes the endpoint's Direction and Type as enums alongside the raw Address and Attributes
    /// integers.
    /// </summary>
    internal class USBEndpointDescInfo : IUSBEndpointDescInfo
    {
        private int descriptorType;
        public int DescriptorType
        {
            get { return descriptorType; }
        }
        private int address;
        public int Address
        {
            get { return address; }
        }

        private USBEndpointDirection direction;
        public USBEndpointDirection Direction
        {
            get { return direction; }
        }

        private USBEndpointType type;
        public USBEndpointType Type
        {
            get { return type; }
        }

        private int attributes;
        public int Attributes
        {
            get { return attributes; }
        }

        private int maxPacketSize;
        public int MaxPacketSize
        {
            get { return maxPacketSize; }
        }

        private int interval;
        public int Interval
        {
            get { return interval; }
        }
    }
}
