// Stand-in for android.hardware.usb.UsbEndpoint: one endpoint of an interface, as its descriptor
// gives it.
namespace Android.Hardware.Usb
{
    public class UsbEndpoint : Java.Lang.Object
    {
        public UsbEndpoint(int address, int attributes, int maxPacketSize, int interval)
        {
            Address = (UsbAddressing)address;
            Attributes = attributes;
            MaxPacketSize = maxPacketSize;
            Interval = interval;
        }

        /// <summary>
        /// The whole address, direction bit and number.
        /// </summary>
        public UsbAddressing Address { get; private set; }

        public UsbAddressing Direction
        {
            get { return Address & UsbAddressing.In; }
        }

        public int Attributes { get; private set; }

        public int MaxPacketSize { get; private set; }

        public int Interval { get; private set; }
    }
}
