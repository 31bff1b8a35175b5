/*
 * Note entry fields from a synced payload: identifiers, etag, title, all-day flags and alarms.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    [Obfuscation]
    public class NotesValueDB
    {
        public string guid { get; set; }

        public string pGuid { get; set; }

        public string etag { get; set; }


        /// <summary>
        /// Dates arrive as lists of strings, and alarms here are plain strings, not AlarmsValueDB
        /// objects.
        /// </summary>
        public List<string> lastModifiedDate { get; set; }


        public List<string> createdDate { get; set; }


        public string title { get; set; }


        public bool dueDateIsAllDay { get; set; }


        public bool startDateIsAllDay { get; set; }

        public List<string> alarms { get; set; }
    }
}
