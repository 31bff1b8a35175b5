/*
 * Read-only record of one enumerated device node: instance id, handle, class guid, status and a
 * reserved pointer, all fixed by the constructors. The class stores the handle and never closes
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop {
    internal class EnumDevNodeInfo : IEnumDevNodeInfo {
        string instanceId;
        SafeHandle handle;
        Guid classGuid;
        DevNodeStatus status;
        IntPtr reserved;

        /// <summary>
        /// Leaves reserved as IntPtr.Zero for callers that have no extra pointer to attach.
        /// </summary>
        public EnumDevNodeInfo(SafeHandle handle, string id, Guid classGuid, DevNodeStatus status)
            : this(handle, id, classGuid, status, IntPtr.Zero) {
        }

        public EnumDevNodeInfo(SafeHandle handle, string id, Guid classGuid, DevNodeStatus status, IntPtr reserved) {
            this.instanceId = id;
            this.handle = handle;
            this.classGuid = classGuid;
            this.status = status;
            this.reserved = reserved;
        }

        public string InstanceId {
            get { return instanceId; }
        }
        public SafeHandle Handle {
            get { return handle; }
        }
        public Guid ClassGuid {
            get { return classGuid; }
        }
        public DevNodeStatus Status {
            get { return status; }
        }
        public IntPtr Reserved {
            get { return reserved; }
        }
    }
}
