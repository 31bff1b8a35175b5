using System;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The reminders of a ReminderManager, each known to the service by its uid.
    /// </summary>
    class ReminderList : DataItemList<Reminder, Reminder>
    {
        private readonly ReminderManager owner;

        public ReminderList(ReminderManager owner)
        {
            this.owner = owner;
        }

        public ReminderManager Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Reminders are numbered from 1 in the order they are added; the time is when it is due.
        /// </summary>
        public Reminder Add(string title, DateTime dueTime, string uid)
        {
            Reminder reminder = new Reminder(Count + 1, title, dueTime, uid);
            Add(reminder);
            return reminder;
        }

        public Reminder FindByUid(string uid)
        {
            foreach (Reminder reminder in this)
            {
                if (reminder.Uid == uid)
                {
                    return reminder;
                }
            }
            return null;
        }
    }
}
