/*
 * Copies alarm clocks from the source device to the destination. OnLoadContent counts the alarms
 * that pass OnItemFilter and tallies the rest as filtered. InitTasks builds the transfer list from
 * the same filter when the caller passed none. Transfer recreates each alarm on the destination
 * inside a transaction and saves each one individually when the destination supports single save;
 * otherwise it does one batch save at the end. Commit always runs in the finally block, and
 * pending destination changes are rejected when the overall result is false.
 */
using System;
using System.Collections;
using ZALRELIN.Common;
namespace ZALRELIN.Device.Transfer
{
    public class AlarmClockTransferTask : ContentTransferTask, IFilterContentTransferTask
    {
        /// <summary>
        /// The number of source alarms rejected by OnItemFilter during the last OnLoadContent;
        /// exposed through FilterContentCount.
        /// </summary>
        private int filterContentCount;


        public AlarmClockTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.AlarmClock, options, completed, userState)
        {
            this.sourceReadSync = sourceDevice.AlarmManager.Alarms;
            this.sourceStatSync = sourceDevice.AlarmManager.Alarms as IMobileStatistics;
        }
        public AlarmClockTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            // Both tallies restart on every load, so repeated loads do not accumulate.
            this.filterContentCount = 0;
            int count = 0;
            foreach (IAlarmClock item in this.sourceDevice.AlarmManager.Alarms)
            {
                if (this.OnItemFilter(item))
                {
                    count++;
                }
                else
                {
                    this.filterContentCount++;
                }
            }
            this.contentCount = count;

            // contentSize comes from the manager's database size only when at least one alarm
            // passes and the manager exposes IMobileResDBSize; otherwise it is left unchanged.
            if (this.contentCount > 0)
            {
                IMobileResDBSize resDBSize = this.sourceDevice.AlarmManager as IMobileResDBSize;
                if (resDBSize != null)
                {
                    this.contentSize = resDBSize.DBSize;
                }
            }

            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            // Records how many alarms the destination already holds before saving starts.
            this.destExitCount = this.destDevice.AlarmManager.Alarms.Count;
            base.OnPrepareSave(sender, e);
        }

        /// <summary>
        /// Filter hook used by both OnLoadContent and InitTasks; the base accepts every alarm.
        /// </summary>
        protected virtual bool OnItemFilter(IAlarmClock sourceMedia)
        {
            return true;
        }

        protected override void InitTasks()
        {
            base.InitTasks();

            // Only a missing caller list is replaced; a list the caller supplies is used as given,
            // without filtering.
            if (this.transferItems == null)
            {
                ArrayList list = new ArrayList();
                foreach (IAlarmClock item in this.sourceDevice.AlarmManager.Alarms)
                {
                    if (this.OnItemFilter(item))
                    {
                        list.Add(item);
                    }
                }

                this.transferItems = list;
            }

            this.transferCount = this.transferItems.Count;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;

            IAlarmClockManager sourceAlarmManager = this.sourceDevice.AlarmManager;
            IAlarmClockManager destAlarmManager = this.destDevice.AlarmManager;
            // True when the destination can save one alarm at a time. This choice selects between
            // per-item saves inside the loop and the single batch save after it.
            bool isSupportSingleSave = (destAlarmManager.Alarms.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;
            Transaction tran = this.BeginTransaction(destAlarmManager);
            try
            {
                // Fallback for when transferItems is still null here; it takes every source alarm
                // without applying the filter.
                if (this.transferItems == null)
                {
                    this.transferItems = this.sourceDevice.AlarmManager.Alarms;
                }

                IAlarmClock newAlarmClock;
                foreach (IAlarmClock sourceMedia in this.transferItems)
                {
                    // Cancellation, or either device going offline, stops the loop; the finally
                    // block still commits.
                    if (this.IsCancelled || !this.destDevice.Connection.IsOnline || !this.sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }

                    // Add creates the destination alarm from the label, time and flags. Assign,
                    // when the alarm supports it, then copies the rest from the source alarm.
                    newAlarmClock = destAlarmManager.Alarms.Add(sourceMedia.Label, sourceMedia.Hour,
                       sourceMedia.Minutes, sourceMedia.Repeat, sourceMedia.Snooze, sourceMedia.Vibrate);

                    IMobileAssignable assignable = newAlarmClock as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(sourceMedia);
                    }

                    if (isSupportSingleSave)
                    {
                        this.curTask = newAlarmClock.Save(OnSaveItemCompleted, null);
                        if (this.curTask != null)
                        {
                            // Inside a transaction the returned save task is not executed here;
                            // outside one it runs and is weighted by ItemWeight.
                            if (!this.inTransaction)
                            {
                                result &= this.ExecuteTask(this.curTask, this.ItemWeight);
                            }
                            this.curTask = null;
                        }

                        // Single Save
                        if (OSUtils.IsAndroid)
                        {
                            // Android avoids too fast insert
                            AsyncTask.ThreadSleep(3000);
                        }
                    }
                }

                // The batch save runs only when the destination supports BatchSave and not
                // SingleSave. With both flags set, the masked value is BatchSave|SingleSave, which
                // is not equal to BatchSave, so this step is skipped because each alarm was
                // already saved.
                if (!this.IsCancelled && !this.inTransaction && (destAlarmManager.Alarms.SupportSyncMethods & (MobileSyncMethods.BatchSave | MobileSyncMethods.SingleSave)) == MobileSyncMethods.BatchSave)
                {
                    this.curTask = ((IMobileListSync)destAlarmManager.Alarms).Save(null, OnSaveItemCompleted, null);
                    if (this.curTask != null)
                    {
                        result &= this.ExecuteTask(this.curTask, 1.0);
                        this.curTask = null;
                    }
                }
            }
            finally
            {
                // The commit result is folded into result, so a failed commit also triggers
                // RejectChanges.
                result &= this.Commit(tran, this.AutoRemainWeight);
                if (!result)
                {
                    destAlarmManager.Alarms.RejectChanges();
                }
            }

            return result;
        }


        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.AlarmManager;
            }
        }
        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.AlarmManager;
            }
        }

        /// <summary>
        /// Valid after OnLoadContent; it counts the alarms excluded by OnItemFilter.
        /// </summary>
        public int FilterContentCount
        {
            get { return this.filterContentCount; }
        }
    }
}
