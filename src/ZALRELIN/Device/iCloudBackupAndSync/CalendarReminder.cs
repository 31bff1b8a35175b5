/*
 * Flat row models for reminders, their recurrence rules, and their alarms with triggers, each
 * keyed by an integer RowID and a string ID. All three carry a parentReminder string, the shared
 * field through which recurrence and alarm rows can be related to a reminder row. The reminder
 * class also repeats the recurrence fields Frequency, Interval, DaysOfTheWeek and
 * FirstDayOfTheWeek, plus endrepeattime, so one reminder row carries its repeat settings directly.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync {
    [Obfuscation]
    public class NewReminderIcloud
    {
        public int RowID { get; set; }

        public string ID { get; set; }

        public long created { get; set; }

        public long modified { get; set; }

        public int priority { get; set; }

        /// <summary>
        /// startDate is a double, while created, modified, dueDate and completionDate are longs, so
        /// each time field needs its own conversion.
        /// </summary>
        public double startDate { get; set; }

        public string timeZone { get; set; }

        public int allDay { get; set; }

        public int completed { get; set; }

        public string listID { get; set; }

        public long dueDate { get; set; }

        public long completionDate { get; set; }

        public string title { get; set; }

        public string notes { get; set; }

        /// <summary>
        /// Alarm, attachment, recurrence rule and assignment references are each held in one string
        /// rather than in a list.
        /// </summary>
        public string AlarmIDs { get; set; }

        public string AttachmentIDs { get; set; }

        public string RecurrenceRuleIDs { get; set; }

        public int Flagged { get; set; }

        public string AssignmentIDs { get; set; }
        public string parentReminder { get; set; }

        public int Frequency { get; set; }

        public int Interval { get; set; }

        public long endrepeattime { get; set; }

        public string DaysOfTheWeek { get; set; }

        public int FirstDayOfTheWeek { get; set; }

        public string list { get; set; }
    }
    [Obfuscation]
    public class NewReminderRrecurrenceruleiCloud
    {
        public int RowID { get; set; }

        public string ID { get; set; }
        public int Frequency { get; set; }
        public long EndDate { get; set; }
        public int FirstDayOfTheWeek { get; set; }
        public int Interval { get; set; }
        public int OccurrenceCount { get; set; }
        public long created { get; set; }
        public long modified { get; set; }
        public string parentReminder { get; set; }
        public string DaysOfTheWeek { get; set; }
    }
    [Obfuscation]
    public class NewReminderAlarmsAndTriggersiCloud
    {
        public int RowID { get; set; }
        public string ID { get; set; }
        public string TriggersID { get; set; }
        public long AcknowledgedDate { get; set; }
        public long created { get; set; }
        public long modified { get; set; }
        public string parentReminder { get; set; }
        public string DateComponentsData { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Trigger timestamps are kept apart from the alarm's own created and modified values, and
        /// the location fields sit beside DateComponentsData in the same row.
        /// </summary>
        public long triggersCreated { get; set; }
        public long triggersModified { get; set; }
        public long expirationTime { get; set; }
        public double Radius { get; set; }
        public int Proximity { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Title { get; set; }
    }
}
