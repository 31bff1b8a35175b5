using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// An iCloud reminder. List is the title of the list it is in; RepeatDays hold week days
    /// (0 Sunday) or months, by Repeat.
    /// </summary>
    class Reminder : DataItem<Reminder.ReminderRecord>
    {
        public Reminder(int id, string title, DateTime dueTime, string uid)
        {
            Record.id = id;
            Record.title = title;
            Record.dueTime = dueTime;
            Record.uid = uid;
        }

        public int Id { get { return Record.id; } }
        public string Uid { get { return Record.uid; } }
        public string Title { get { return Record.title; } set { Record.title = value; } }
        public DateTime DueTime { get { return Record.dueTime; } set { Record.dueTime = value; } }
        public DateTime AddedTime { get { return Record.addedTime; } set { Record.addedTime = value; } }
        public DateTime ModifiedTime { get { return Record.modifiedTime; } set { Record.modifiedTime = value; } }
        public DateTime CompletionTime { get { return Record.completionTime; } set { Record.completionTime = value; } }
        public string Description { get { return Record.description; } set { Record.description = value; } }
        public ReminderPriorityLevel Priority { get { return Record.priority; } set { Record.priority = value; } }
        public bool IsFlagged { get { return Record.isFlagged; } set { Record.isFlagged = value; } }
        public ReminderRepeatType Repeat { get { return Record.repeat; } set { Record.repeat = value; } }
        public int RepeatInterval { get { return Record.repeatInterval; } set { Record.repeatInterval = value; } }
        public int RepeatCount { get { return Record.repeatCount; } set { Record.repeatCount = value; } }
        public int[] RepeatDays { get { return Record.repeatDays; } set { Record.repeatDays = value; } }
        public ReminderRepeatWeekOfMonth RepeatWeekOfMonth { get { return Record.repeatWeekOfMonth; } set { Record.repeatWeekOfMonth = value; } }
        public DayOfWeek RepeatWeekDay { get { return Record.repeatWeekDay; } set { Record.repeatWeekDay = value; } }
        public DateTime EndRepeatTime { get { return Record.endRepeatTime; } set { Record.endRepeatTime = value; } }
        public string Location { get { return Record.location; } set { Record.location = value; } }
        public string LocationTitle { get { return Record.locationTitle; } set { Record.locationTitle = value; } }
        public string List { get { return Record.list; } set { Record.list = value; } }

        public class ReminderRecord : DataRecord
        {
            public int id;
            public string uid;
            public string title;
            public DateTime dueTime;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public DateTime completionTime;
            public string description;
            public ReminderPriorityLevel priority;
            public bool isFlagged;
            public ReminderRepeatType repeat;
            public int repeatInterval;
            public int repeatCount;
            public int[] repeatDays;
            public ReminderRepeatWeekOfMonth repeatWeekOfMonth;
            public DayOfWeek repeatWeekDay;
            public DateTime endRepeatTime;
            public string location;
            public string locationTitle;
            public string list;
        }
    }
}
