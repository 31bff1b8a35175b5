/*
 * One alarm inside a reminder payload: its message type, guid, a location flag, and proximity and
 * structured location details.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    [Obfuscation]
    public class AlarmsValueDB
    {
        public string messageType { get; set; }
        public string guid { get; set; }
        public bool isLocationBased { get; set; }
       
        #region 见数据结构修改
        public string proximity { get; set; }
        public structuredLocationDB structuredLocation { get; set; }
        #endregion
    }
}
