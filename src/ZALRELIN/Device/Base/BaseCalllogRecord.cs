using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One call-history entry: the number called or calling, when and how long, and the contact it
    /// belongs to (contactid, 0 when none is known).
    /// </summary>
    public class BaseCalllogRecord : DataRecord
    {
        public int id;
        public string number;
        public string contactName;
        public int contactid;
        public DateTime time;
        public TimeSpan duration;
        public CallType calltype;
        public bool read;
    }
}
