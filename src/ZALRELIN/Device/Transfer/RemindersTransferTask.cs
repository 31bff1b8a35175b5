/*
 * Copies reminders from the source device's reminder manager to the destination device's. The
 * constructors point sourceReadSync at the source reminder list. OnLoadContent and OnPrepareSave
 * record the source count and size and the destination count before the base handlers run, and
 * InitTasks falls back to the whole source list when no items were given. Transfer opens a
 * transaction on the destination manager and adds each reminder, skipping duplicates by title and
 * due time where enabled. It saves per item or in one batch at the end, and its finally block
 * commits and rejects every pending destination change if the result is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using WUL.Localization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.Transfer
{
    public class RemindersTransferTask : ContentTransferTask
    {
        public RemindersTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Reminders,
            options, completed, userState)
        {
            base.Name = ML.GetText("INF_BACKUP_REMINDERS", "Reminders");
            this.sourceReadSync = sourceDevice.ReminderManager.Reminders;
        }
        /// <summary>
        /// Passes null for transferItems, so InitTasks later takes the full source reminder list.
        /// </summary>
        public RemindersTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        #region ISyncTaskEvents Members

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.ReminderManager.Reminders.Count;
            // contentSize is read only when there is at least one reminder and the manager
            // implements IMobileResDBSize; otherwise it keeps its earlier value.
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.ReminderManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }
        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            // Records how many reminders the destination held before saving, whatever their kind.
            this.destExitCount = destDevice.ReminderManager.Reminders.Count;
            base.OnPrepareSave(sender, e);
        }

        #endregion

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.ReminderManager.Reminders;
            }
            // Every item is counted; no reminder is filtered out here.
            this.transferCount = transferItems.Count;
        }

        /// <summary>
        /// Two reminders count as duplicates when their title and due time match. The
        /// DueTime.ToString form depends on culture, so the key is only valid within a single run.
        /// </summary>
        private string MakeSkipDuplicateDictKey(IReminder item)
        {
            // The key is the title, an underscore, then the due time's ToString text. A null title
            // concatenates as an empty string, so the key then starts with the underscore.
            return item.Title + "_" + item.DueTime.ToString();
        }

        /// <summary>
        /// Reminders are added one by one. With a transaction or per-item Add they are saved
        /// individually; otherwise they are saved in one batch at the end.
        /// </summary>
        protected override bool Transfer()
        {
            bool res = true;

            Step = ContentTransferStep.Start;

            IReminderManager destManager = destDevice.ReminderManager;

            MobileSyncMethods syncMethods = destManager.Reminders.SupportSyncMethods;
            // True only when the destination list advertises per-item Add among its sync methods.
            bool supportSmartSync = (syncMethods & MobileSyncMethods.Add) == MobileSyncMethods.Add;

            // Begun before the try, so the finally block commits it on every exit path, including
            // the early returns.
            Transaction trans = BeginTransaction(destManager);
            try
            {
                // Repeats the InitTasks fallback, so Transfer still has a list if it runs with
                // transferItems unset.
                if (transferItems == null)
                {
                    transferItems = sourceDevice.ReminderManager.Reminders;
                }
                Dictionary<string, IReminder> SkipDuplicateDict = new Dictionary<string, IReminder>();
                // The dictionary is filled only when SkipDuplicate is set, so without it no lookup
                // ever finds a match.
                if (this.SkipDuplicate)
                {
                    foreach (IReminder it in destManager.Reminders)
                    {
                        // The indexer is used rather than Add, so destination reminders sharing a
                        // key overwrite each other instead of throwing, and the last one wins.
                        SkipDuplicateDict[this.MakeSkipDuplicateDictKey(it)] = it;
                    }
                }
                foreach (IReminder item in transferItems)
                {
                    // The early return yields false, but the finally block only rejects changes if
                    // res is already false or Commit fails. Changes added before the cancel can
                    // therefore still be committed.
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }

                    // The duplicate check runs only when OSUtils.IsAndroid is true. In every other
                    // case each reminder is added, even when SkipDuplicate is set.
                    if (OSUtils.IsAndroid)
                    {
                        IReminder existReminder = null;
                        SkipDuplicateDict.TryGetValue(this.MakeSkipDuplicateDictKey(item), out existReminder);
                        if (existReminder != null)
                        {
                            this.duplicatedCount++;
                            Loger.Warn(string.Format(
                                "Transfer skip duplicate Reminder Title:{0},{1}",
                                existReminder.Title, existReminder.DueTime.ToString()));
                            // Raises completion for a skipped item so that progress still moves
                            // forward by one item.
                            this.OnSaveItemCompleted(existReminder,
                                new SyncItemCompletedEventArgs(null, existReminder, SyncResult.Completed,
                                    0, string.Empty, SyncItemAction.Saving));
                            continue;
                        }
                    }

                    // Only the title and due time go into Add. The other fields come from Assign
                    // when the new reminder implements IMobileAssignable, or else from the
                    // field-by-field copy below, which sets DueTime a second time.
                    IReminder reminder = destManager.Reminders.Add(item.Title, item.DueTime);
                    IMobileAssignable assignable = reminder as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    else
                    {
                        reminder.Description = item.Description;
                        reminder.DueTime = item.DueTime;
                        reminder.CompletionTime = item.CompletionTime;
                        reminder.Priority = item.Priority;

                        reminder.List = item.List;
                        reminder.Location = item.Location;
                        reminder.LocationTitle = item.LocationTitle;

                        reminder.Repeat = item.Repeat;
                        reminder.RepeatCount = item.RepeatCount;
                        reminder.RepeatInterval = item.RepeatInterval;
                        reminder.RepeatDays = item.RepeatDays;
                        reminder.RepeatWeekOfMonth = item.RepeatWeekOfMonth;
                        reminder.RepeatWeekDay = item.RepeatWeekDay;
                        reminder.EndRepeatTime = item.EndRepeatTime;
                    }

                    Loger.Warn(string.Format("Transfer reminder text is: {0}, addresstitle is: {1}", reminder.Title, reminder.LocationTitle));

                    if (supportSmartSync)
                    {// send to device immediately
                        // The per-item save reports to OnSaveItemCompleted. Outside a transaction
                        // it runs here and its result folds into res. Inside one it is only
                        // created, and curTask keeps the last such task.
                        curTask = reminder.Save(OnSaveItemCompleted, null);
                        if (!inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                    }
                    else
                    {
                        // When per-item save is unsupported, completion is reported at once and
                        // the real write happens in the batch save below.
                        OnSaveItemCompleted(reminder,
                            new SyncItemCompletedEventArgs(null, reminder, SyncResult.Completed,
                            0, String.Empty, SyncItemAction.Saving));
                    }
                }

                // auto save
                if (!IsCancelled && !inTransaction && (syncMethods & (MobileSyncMethods.Add
                     | MobileSyncMethods.PartialReplace)) == MobileSyncMethods.PartialReplace)
                {
                    // The batch save needs PartialReplace without Add. With both bits set the
                    // masked value is Add|PartialReplace, not PartialReplace, so items are saved
                    // one by one above. With neither bit set no save runs here at all.
                    curTask = IMobileSyncHelper.Save(destManager.Reminders);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                    // Raised with the combined result only on this batch-save path.
                    this.FireChildTasksCompleted(res);
                }
            }
            finally
            {
                // A false result from Commit also counts, so a failed commit rejects every pending
                // change on the destination reminder list.
                res &= Commit(trans, 0);
                if (!res)
                {
                    destManager.Reminders.RejectChanges();
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.ReminderManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.ReminderManager; }
        }
        public override double RecordSampleSpeed
        {
            get
            {
                return 5.31;
            }
        }
    }
}
