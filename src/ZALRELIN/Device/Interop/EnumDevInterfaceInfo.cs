/*
 * Adds an interface device name and a flags value to a device-node record; both are set once at
 * construction, and the interface guid is passed to the base as its class guid.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop {
    internal class EnumDevInterfaceInfo : EnumDevNodeInfo, IEnumDevInterfaceInfo {
        private string deviceName;
        private int flags;

        public EnumDevInterfaceInfo(SafeHandle handle, string id, Guid interfaceGuid, DevNodeStatus status, string deviceName, int flags)
            : base(handle, id, interfaceGuid, status) {
            this.deviceName = deviceName;
            this.flags = flags;
        }

        public string DeviceName {
            get { return deviceName; }
        }

        public int Flags {
            get { return flags; }
        }
    }
}
