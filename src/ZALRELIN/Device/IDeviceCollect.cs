/*
 * COM-visible dual collection of devices that implements both generic and non-generic ICollection
 * and adds a get-only indexer. COM clients bind to the fixed Guid, so it must not change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    [Guid("2DFAA780-EBC7-4BF3-A960-25C35D5C9DBC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDeviceCollect : ICollection<IMobileDevice>, ICollection
    {
        IMobileDevice this[int index] { get; }
    }
}
