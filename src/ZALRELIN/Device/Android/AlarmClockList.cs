/*
 * Holds the alarm clocks read from the device and pushes local changes back to it. Load sets the
 * state to Loading and asks AlarmClockOperator for pages of alarms. Each response lands in
 * OnLoadAlarmClocks, which rebuilds the list and sets the state to Loaded or Error. Save gathers
 * one save task per changed item into a single MultiIQQueryTask, and OnSaveItems sets the state
 * when that task completes. Locally added alarms take their ids from maxId, which loading raises
 * to the highest device id.
 */
using ZALRELIN.Device.Base;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class AlarmClockList : DataItemList<AlarmClockItem, IAlarmClock>, IAlarmClockList
    {
        #region Private Fields

        private AlarmClockManager owner;
        private SyncState syncState;
        /// <summary>
        /// Loading only raises this value through Math.Max, and clearing the list does not reset
        /// it. Ids handed out after a reload therefore continue above every id seen before.
        /// </summary>
        private int maxId;

        #endregion

        #region Constructors

        public AlarmClockList(AlarmClockManager owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Besides flagging the list as Dirty, this bumps the list version.
        /// BookmarkManager.MarkDirty only sets the state.
        /// </summary>
        internal void MarkDirty()
        {
            this.syncState = SyncState.Dirty;
            this.IncVersion();
        }

        #endregion

        #region Methods of IAlarmClockList

        /// <summary>
        /// Ids come from a local counter, so a new alarm gets one more than the highest id loaded
        /// or handed out here, e.g. 3 then 4.
        /// </summary>
        public IAlarmClock Add(string label, int hour, int minutes, AlarmRepeats repeats, bool snooze, bool vibrate)
        {
            AlarmClockItem item = new AlarmClockItem(this.owner, label, hour, minutes, repeats, snooze, vibrate);
            item.Id = ++this.maxId;
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan that returns the first alarm with a matching id, or null when none matches.
        /// </summary>
        public IAlarmClock Find(int id)
        {
            foreach (IAlarmClock i in this)
                if (i.Id == id)
                    return i;
            return null;
        }


        #endregion

        #region Methods of IMobileListSync

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Uses a page size of 50 and no per-page handler.
            return Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;
            return AlarmClockOperator.LoadAlarmClocks(this.owner.Device.Session, pageSize, this.OnLoadAlarmClocks, pageCompleted, callback, userState);
        }

        private void OnLoadAlarmClocks(object sender, IQResponseEventArgs e)
        {

            if (e.State == IQResponseType.response)
            {
                // The list is replaced from its first page, not merged, so unsaved local changes
                // are discarded on reload.
                AlarmClockResponse response = e.GetResponse<AlarmClockResponse>();
                if (response.IsFirstPage)
                    this.ListClear();
                if (response.items != null)
                    foreach (AlarmPacket item in response.items) //store
                    {
                        // Loaded alarms keep the packet's repeat days, flags and ringtone.
                        AlarmClockItem ac = new AlarmClockItem(this.owner, item.title, item.hour, item.minutes, (AlarmRepeats)item.repeat, item.snooze, item.vibrate);
                        ac.Enabled = item.enabled;
                        ac.RingTone = item.ringtone;
                        ac.Id = item.id;
                        this.maxId = System.Math.Max(this.maxId, item.id);
                        this.ListAdd(ac);
                        // Called after Enabled, RingTone and Id are assigned, so those assignments
                        // are covered by the accept along with the constructor values.
                        ac.AcceptChanges();
                    }
                this.syncState = SyncState.Loaded;
                return;
            }
            // Any response state other than response leaves the list contents untouched and only
            // marks the list Error.
            this.syncState = SyncState.Error;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Saving;
            MultiIQQueryTask multiTask = new MultiIQQueryTask(this.owner.Device.Session, this.OnSaveItems, allCompleted, userState);
            // When nothing has changed, no sub-task is added, but the empty multi-task is still
            // started.
            foreach (AlarmClockItem item in this.GetChanges())
            {
                multiTask.Add(item.GetSaveTask(callback, userState));
            }
            multiTask.Start();
            return multiTask;
        }

        /// <summary>
        /// The list returns to Loaded only on a Success result. Any other result sets Error.
        /// </summary>
        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
                this.syncState = SyncState.Loaded;
            else this.syncState = SyncState.Error;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            // Advertises BatchSave in addition to LoadAndSave, which matches Save sending all
            // changes through one multi-task.
            get { return MobileSyncMethods.LoadAndSave | MobileSyncMethods.BatchSave; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        #endregion 
    }
}
