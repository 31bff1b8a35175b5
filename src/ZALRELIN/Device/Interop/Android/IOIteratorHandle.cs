/*
 * A subtype of IOObjectHandle that adds no behaviour and forwards its handle and ownership flag to
 * the base.
 */
using System;

namespace ZALRELIN.Device.Interop.Android
{
    internal class IOIteratorHandle : IOObjectHandle
    {
        private IOIteratorHandle()
            : base((nint)0, false)
        {
        }

        public IOIteratorHandle(nint handle, bool ownsHandle)
            : base(handle, ownsHandle)
        {
        }
    }
}
