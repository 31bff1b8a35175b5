// Stand-in for Android.Hardware.Usb.UsbAddressing: the direction bit of an endpoint address or of
// a control request type.
namespace Android.Hardware.Usb
{
    public enum UsbAddressing
    {
        Out = 0,
        In = 0x80
    }
}
