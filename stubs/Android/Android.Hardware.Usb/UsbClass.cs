// Stand-in for Android.Hardware.Usb.UsbClass: USB class codes.
namespace Android.Hardware.Usb
{
    public enum UsbClass
    {
        PerInterface = 0,
        StillImage = 6,
        Hub = 9,
        VendorSpec = 0xFF
    }
}
