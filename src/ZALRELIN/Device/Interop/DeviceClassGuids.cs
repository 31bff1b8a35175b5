using System;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// The classes a USB interface can make a device. Where Windows has a device interface class
    /// for the kind, its GUID is used; the two iOS ones are the program's own.
    /// </summary>
    public static class DeviceClassGuids
    {
        /// <summary>
        /// Portable devices (MTP/PTP, class 06/01/01).
        /// </summary>
        public static readonly Guid GUID_DEVINTERCLASS_WPD = new Guid("6AC27878-A6FA-4155-BA85-F98F491D4F33");

        /// <summary>
        /// USB hubs (class 09).
        /// </summary>
        public static readonly Guid UsbHubClassId = new Guid("F18A0E88-C30C-11D0-8815-00A0C906BED8");

        /// <summary>
        /// The Android debug bridge interface (FF/42/01) under the Android USB driver.
        /// </summary>
        public static readonly Guid AndroidUSBClassId = new Guid("F72FE0D4-CBCB-407D-8814-9ED673D0DD6B");

        /// <summary>
        /// The same interface under WinUSB.
        /// </summary>
        public static readonly Guid AndroidWinUSBClassId = new Guid("DEE824EF-729B-4A0E-9C14-B7117D33A817");

        /// <summary>
        /// The iOS usbmux interface (FF/FE/02).
        /// </summary>
        public static readonly Guid IOSUSBInterfaceId = new Guid("8924F106-057B-4D32-B4B8-1C6BEDF3BFD0");

        /// <summary>
        /// An iOS device seen as mass storage (08/06/50).
        /// </summary>
        public static readonly Guid IOSUSBClassId = new Guid("E58772EE-ED61-4B26-AF02-8FA860557AEA");
    }
}
