namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's alarm clocks.
    /// </summary>
    class AlarmClockManager : IAlarmClockManager
    {
        private readonly AndroidDevice device;
        private readonly AlarmClockList alarms;

        public AlarmClockManager(AndroidDevice device)
        {
            this.device = device;
            alarms = new AlarmClockList(this);
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public IAlarmClockList Alarms
        {
            get { return alarms; }
        }

        internal void MarkDirty()
        {
            alarms.MarkDirty();
        }
    }
}
