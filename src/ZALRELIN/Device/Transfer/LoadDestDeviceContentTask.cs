/*
 * Loads destination-device content through the backup route. When the device supports backup mode,
 * it switches that mode on and starts a backup-way load for each content transfer task that can
 * still continue. It then runs the device backup task and waits for those loads to parse it. The
 * backup run gets all but 0.1 of the remaining progress weight, and the final wait gets the rest.
 * Cancel forwards to every load started so far. A device without backup mode does no work, and the
 * task returns true.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Transfer
{
    internal class LoadDestDeviceContentTask : AsyncTask
    {
        private IMobileDevice loadDevice;
        private ICollection<IAsyncTask> tasks;
        /// <summary>
        /// Created only inside OnWork and null until then, which is why Cancel checks it before
        /// forwarding.
        /// </summary>
        private List<IAsyncTask> loadBackupTasks;
        public LoadDestDeviceContentTask(IMobileDevice loadDevice, ICollection<IAsyncTask> tasks, 
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.loadDevice = loadDevice;
            this.tasks = tasks;
        }        

        /// <summary>
        /// Cancels this task first and then each child load already started, so a cancel during the
        /// backup also stops the loads still waiting to parse.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (loadBackupTasks != null)
            {
                foreach (IAsyncTask task in loadBackupTasks)
                {
                    task.Cancel();
                }
            }
        }

        /// <summary>
        /// A fixed 900-second baseline for the whole load. EstimatingRemainingTime scales it by the
        /// remaining percentage, so 40 percent remaining gives 360 seconds.
        /// </summary>
        private static double defSeconds = 900;
        public static double DefEstimateSeconds
        {
            get 
			{ 
				return defSeconds; 
			}
        }

        public override TimeSpan EstimatingRemainingTime()
        {
            return TimeSpan.FromSeconds(defSeconds * (RemainingProgressPercentage / 100));
        }

        protected override bool OnWork(object workUserState)
        {
            bool workFlag = true;
            Loger.Warn("LoadDestDeviceContentTask start");
            IMobileBackupMode dstBackupMode = this.loadDevice as IMobileBackupMode;
            if (dstBackupMode != null && CanContinue)
            {
                loadBackupTasks = new List<IAsyncTask>();

                IMobileBackupModeHelper.EnterBackupMode(dstBackupMode);
                
                // The foreach casts each entry to IContentTransferTask, so the collection must
                // hold only that type or an InvalidCastException ends the work.
                foreach (IContentTransferTask transferTask in tasks)
                {
                    if (CanContinue && transferTask.CanContinue)
                    {
                        // The load is asked for with the Backup way only, so every load started
                        // here reads from the device backup, not straight from the device.
                        IAsyncTask task = transferTask.LoadDestContent(SyncLoadKind.Normal, MobileResLoadWay.Backup);
                        if (task != null)
                        {
                            WaitTaskDone(task, 0, 0);
                            // Each started load is kept so it can be waited on after the backup
                            // and cancelled through Cancel.
                            loadBackupTasks.Add(task);
                        }
                    }
                }
                int loadBackupTaskCount = loadBackupTasks.Count;
                if (CanContinue && loadBackupTaskCount > 0)
                {                  
                    // A bounded ten-second wait comes before the backup starts, and one progress
                    // step is counted after it.
                    WaitAll(loadBackupTasks, 10000);//get backup size may slow                    
                    OnProgressIncrement(1);
                }
                IAsyncTask backupTask = IMobileBackupModeHelper.GetBackupTask(dstBackupMode, !IsCancelled);
                // Keeps 0.1 of the remaining weight for the parse wait at the end. With 0.9
                // remaining, the backup gets 0.8.
                double backupWeight = RemainWeight - 0.1;
                if (backupTask != null)
                {
                    workFlag = ExecuteTask(backupTask, backupWeight);;
                }

                if (CanContinue && loadBackupTaskCount > 0)
                {
                    OnStepChanging("ParseBackupContent", TaskStep.Prepare);
                    // A time limit of -1 waits for every load to finish parsing the backup, with
                    // whatever weight is left. The result is ANDed with the backup's, so a failure
                    // in either makes the task return false.
                    workFlag &= WaitAll(loadBackupTasks, -1, RemainWeight);
                }
            }
            Loger.Warn("LoadDestDeviceContentTask end");
            return workFlag;
        }
    }
}
