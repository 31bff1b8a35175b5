/*
 * Mount state of storage; None 0 is unset, and Mounted is 2 here but 0 in StorageCardState.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    public enum StorageMountState
    {
        [Obfuscation]
        None = 0,
        [Obfuscation]
        Unmounted = 1,
        [Obfuscation]
        Mounted = 2,
        [Obfuscation]
        Shared = 3,
    }
}
