// Throwaway declarations of types other helpers own, so that the protocol compiles on its own.
// The lead drops this file at merge.
namespace ZALRELIN.Device
{
    public enum DeviceConnectionMode
    {
        USB,
        Ethernet,
    }
}

namespace ZALRELIN.Device.Android
{
    internal class Contact
    {
        public void Serialize(System.Xml.XmlElement Node)
        {
        }
    }
}
