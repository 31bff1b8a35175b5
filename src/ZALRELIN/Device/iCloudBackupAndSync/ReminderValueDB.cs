/*
 * Reminder entry fields from a synced payload, with nested alarm objects and a recurrence rule.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    [Obfuscation]
    public class ReminderValueDB
    {
        public string guid { get; set; }

        public string pGuid { get; set; }

        public string etag { get; set; }


        /// <summary>
        /// Created, modified, due and start dates are all lists of strings, so they must be parsed
        /// before use.
        /// </summary>
        public List<string> lastModifiedDate { get; set; }


        public List<string> createdDate { get; set; }


        public int priority { get; set; }


        public string title { get; set; }


        public bool dueDateIsAllDay { get; set; }


        public bool startDateIsAllDay { get; set; }

        /// <summary>
        /// Each alarm is a full AlarmsValueDB, which may carry location details.
        /// </summary>
        public List<AlarmsValueDB> alarms { get; set; }


        public string description { get; set; }


        #region 见数据结构修改
        public List<string> dueDate { get; set; }

        public RecurrenceValue recurrence { get; set; }

        public List<string> startDate { get; set; }
        #endregion
    }
}
