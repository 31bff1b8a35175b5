/*
 * Declares callback delegate signatures and structs with sequential layout and Pack = 1, so fields
 * sit back to back with no padding. For example, usbmuxd_header is four 4-byte fields totalling 16
 * bytes, and usbmuxd_connect_request is 4 + 2 + 2 = 8 bytes.
 */
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.IOS.Protocols {
    internal delegate int filter(string devpath, string backuphashname);
    internal delegate void backup_restore_error_cb(int steperror);
    internal delegate void progress_backup_restore_cb(double progress);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct usbmuxd_result_msg
    {
        public usbmuxd_result result;
    }

    [StructLayout(LayoutKind.Sequential, Pack  = 1)]
    internal struct usbmuxd_header
    {
        public int length;
        public int version;
        public usbmuxd_msgtype message;
        public int tag;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct usbmuxd_device_record
    {
        public int deviceId;
        public ushort productId;
        /// <summary>
        /// ByValTStr with SizeConst 256 stores the serial inline in 256 single-byte characters
        /// under the default ANSI charset, so the record totals 4 + 2 + 256 + 2 + 4 = 268 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string serialNumber;
        public ushort padding;
        public int locationId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct usbmuxd_connect_request
    {
        public int device_id;
        public ushort port;
        public short reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct usbmuxd_listen_request
    {
        /// <summary>
        /// Holds only the header, so its size equals usbmuxd_header, 16 bytes.
        /// </summary>
        public usbmuxd_header header;
    }
}
