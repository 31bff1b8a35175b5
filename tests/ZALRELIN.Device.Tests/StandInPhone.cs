using Android.App;
using Android.Content;
using Android.Hardware.Usb;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// The phone the program runs on, played by the Android stand-in. AndroidUsbNotifier and
    /// LocalContactManager keep the first context they are given for the life of the process, so
    /// every test uses this one.
    /// </summary>
    internal static class StandInPhone
    {
        public static readonly Activity App = new Activity();

        public static UsbManager Usb
        {
            get { return (UsbManager)App.GetSystemService(Context.UsbService); }
        }

        /// <summary>
        /// An Android phone plugged in over OTG: an MTP interface and the adb one (FF/42/01).
        /// </summary>
        public static UsbDevice AndroidPhone(string name, string serial)
        {
            return new UsbDevice(name, 0x18D1, 0x4EE7, UsbClass.PerInterface, 0, 0, "Google", "Pixel", serial,
                new UsbInterface(0, UsbClass.StillImage, 1, 1, new UsbEndpoint(0x81, 2, 512, 0), new UsbEndpoint(0x01, 2, 512, 0), new UsbEndpoint(0x82, 3, 28, 6)),
                new UsbInterface(1, UsbClass.VendorSpec, 0x42, 1, new UsbEndpoint(0x83, 2, 512, 0), new UsbEndpoint(0x02, 2, 512, 0)));
        }
    }
}
