namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A keyed-archive object reference (CF$UID): the index of an entry in "$objects".
    /// </summary>
    public class NSUID
    {
        public NSUID(long value)
        {
            this.Value = value;
        }

        public long Value { get; private set; }
    }
}
