using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One visit of Safari's history.
    /// </summary>
    public class BaseBrowserHistoryRecord : DataRecord
    {
        public int id;
        public string title;
        public string url;
        public DateTime visittime;
        public int visitcount;
        public bool loadsuccessful = true;
    }
}
