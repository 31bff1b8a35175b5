using System;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// An I/O channel to a USB device: opened for a window (or activity) owner, then driven with
    /// control transfers.
    /// </summary>
    public interface IUSBIOInterface
    {
        /// <summary>
        /// Whether the channel is open; an open may take more than one call.
        /// </summary>
        bool Open(IntPtr wndOwner);

        void Close();

        bool IOCtl(int ctlcode, int requestType, int request, int value, int index, byte[] data, int offset, int count);
    }
}
