// Stand-in for android.hardware.usb.UsbInterface: one interface of a device, with its endpoints.
namespace Android.Hardware.Usb
{
    public class UsbInterface : Java.Lang.Object
    {
        readonly UsbEndpoint[] endpoints;

        public UsbInterface(int id, UsbClass interfaceClass, int interfaceSubclass, int interfaceProtocol, params UsbEndpoint[] endpoints)
        {
            Id = id;
            InterfaceClass = interfaceClass;
            InterfaceSubclass = (UsbClass)interfaceSubclass;
            InterfaceProtocol = interfaceProtocol;
            this.endpoints = endpoints;
        }

        public int Id { get; private set; }

        public string Name { get; set; }

        public int AlternateSetting { get; set; }

        public UsbClass InterfaceClass { get; private set; }

        public UsbClass InterfaceSubclass { get; private set; }

        public int InterfaceProtocol { get; private set; }

        public int EndpointCount
        {
            get { return endpoints.Length; }
        }

        public UsbEndpoint GetEndpoint(int index)
        {
            return endpoints[index];
        }
    }
}
