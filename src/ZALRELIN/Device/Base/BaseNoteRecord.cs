using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One note of an iOS notes store, its text already taken out of the stored body.
    /// </summary>
    public class BaseNoteRecord : DataRecord
    {
        public int id;
        public string syncId;
        public string title;
        public string content;
        public string summary;
        public string snippet;
        public bool encryption;
        public DateTime addedTime;
        public DateTime modifiedTime;
        public bool IsRecovered;
    }
}
