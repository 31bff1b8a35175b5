namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// A query on a whole data kind, without records: remove with no record clears the kind.
    /// </summary>
    public class MediaIQQuery : IQQuery
    {
        public MediaIQQuery()
        {
        }

        public MediaIQQuery(string ns, MediaAction action)
            : base(ns)
        {
            this.action = action;
        }
    }
}
