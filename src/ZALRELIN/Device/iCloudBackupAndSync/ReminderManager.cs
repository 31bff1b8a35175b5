namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The iCloud reminders of a device; DBSize is the size of the data the last load read.
    /// </summary>
    class ReminderManager : IMobileResManager
    {
        private readonly iCloudBackupAndSyncDevice device;
        private readonly ReminderList reminders;

        public ReminderManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
            this.reminders = new ReminderList(this);
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        public ReminderList Reminders
        {
            get { return reminders; }
        }

        public long DBSize { get; set; }
    }
}
