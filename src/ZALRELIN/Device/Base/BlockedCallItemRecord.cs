namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One blocked number: as entered, and in its unCanon form.
    /// </summary>
    public class BlockedCallItemRecord : DataRecord
    {
        public int id;
        public string number;
        public string unCanonNumber;
    }
}
