/*
 * A reminder repeat rule: guid, frequency and week start as strings, and an integer interval.
 */
namespace ZALRELIN.Device.iCloudBackupAndSync {
    public class RecurrenceValue
    {
        public string guid { get; set; }
        public string freq { get; set; }
        public int interval { get; set; }
        public string weekStart { get; set; }
    }
}
