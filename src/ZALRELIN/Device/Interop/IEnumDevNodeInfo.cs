using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// One device node (or device interface) found by enumeration or reported by an arrival
    /// notification.
    /// </summary>
    public interface IEnumDevNodeInfo
    {
        string InstanceId { get; }

        SafeHandle Handle { get; }

        Guid ClassGuid { get; }

        DevNodeStatus Status { get; }
    }
}
