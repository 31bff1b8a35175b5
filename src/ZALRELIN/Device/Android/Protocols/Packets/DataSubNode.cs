using System.ComponentModel;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// A record inside a saved record, or a record of a batch. The desktop sends it with its own
    /// id; when the phone gives it another id it answers with id and oldid (the desktop's id).
    /// </summary>
    public class DataSubNode
    {
        public int id;

        [DefaultValue(0)]
        public int oldid;

        [DefaultValue(DataUpdateState.None)]
        public DataUpdateState state;
    }
}
