// Stand-in for the host's client of the iPhone's media sync service (com.apple.atc): it is
// started and stopped; nothing in the project sends it anything yet.
namespace ZALRELIN.Device.IOS.Protocols
{
    public class AirTrafficService : Service
    {
        public AirTrafficService(AMDevice device)
            : base(device, "com.apple.atc")
        {
        }
    }
}
