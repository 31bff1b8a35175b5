using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An alarm clock of the phone. Its save sends an add, update or remove of it; an add is
    /// answered with the phone's id, which it then takes.
    /// </summary>
    class AlarmClockItem : DataItem<AlarmClockItem.AlarmRecord>, IAlarmClock
    {
        private readonly AlarmClockManager owner;

        public AlarmClockItem(AlarmClockManager owner, string label, int hour, int minutes, AlarmRepeats repeats, bool snooze, bool vibrate)
        {
            this.owner = owner;
            Record.label = label;
            Record.hour = hour;
            Record.minutes = minutes;
            Record.repeat = repeats;
            Record.snooze = snooze;
            Record.vibrate = vibrate;
            Record.enabled = true;
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Label
        {
            get { return Record.label; }
            set { Record.label = value; }
        }

        public string RingTone
        {
            get { return Record.ringTone; }
            set { Record.ringTone = value; }
        }

        public int Hour
        {
            get { return Record.hour; }
        }

        public int Minutes
        {
            get { return Record.minutes; }
        }

        public AlarmRepeats Repeat
        {
            get { return Record.repeat; }
            set { Record.repeat = value; }
        }

        public bool Enabled
        {
            get { return Record.enabled; }
            set { Record.enabled = value; }
        }

        public bool Vibrate
        {
            get { return Record.vibrate; }
            set { Record.vibrate = value; }
        }

        public bool Snooze
        {
            get { return Record.snooze; }
            set { Record.snooze = value; }
        }

        public string UID
        {
            get { return Record.uid; }
            set { Record.uid = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(owner.Device.Session);
            return task;
        }

        /// <summary>
        /// Null for an unchanged alarm.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MediaAction action;
            switch (ItemState)
            {
                case DataItemState.Added:
                    action = MediaAction.add;
                    break;
                case DataItemState.Deleted:
                    action = MediaAction.remove;
                    break;
                case DataItemState.Modified:
                    action = MediaAction.update;
                    break;
                default:
                    return null;
            }
            AlarmPacket packet = new AlarmPacket { id = Id, title = Label, hour = Hour, minutes = Minutes, repeat = (int)Repeat, enabled = Enabled, vibrate = Vibrate, snooze = Snooze, ringtone = RingTone };
            return new DataItemIQQueryTask(this, new IQPacket(IQPacketType.set, new AlarmClockQuery(action, packet)),
                action == MediaAction.add ? OnAdded : (IQResponseEventHandler)null, completed, userState);
        }

        private void OnAdded(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
                return;
            AlarmClockResponse response = e.GetResponse<AlarmClockResponse>();
            if (response.items != null && response.items.Length > 0 && response.items[0].id != 0)
                Id = response.items[0].id;
            AcceptChanges();
        }

        internal class AlarmRecord : DataRecord
        {
            public int id;
            public string label;
            public string ringTone;
            public int hour;
            public int minutes;
            public AlarmRepeats repeat;
            public bool enabled;
            public bool vibrate;
            public bool snooze;
            public string uid;
        }
    }
}
