namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One blocked number: as entered (originalnumber) and in its uncanonical form (enumber).
    /// </summary>
    public class BlockedNumberItem
    {
        public int id;
        public string originalnumber;
        public string enumber;
    }
}
