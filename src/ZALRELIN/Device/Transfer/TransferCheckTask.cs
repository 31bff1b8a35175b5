/*
 * Runs a check over each content transfer task in turn, giving each an equal share of the
 * remaining weight. The three subclasses choose which checks run: load only, save only, or load
 * then save. With needAllOk true, the loop stops at the first failure; otherwise every task is
 * checked and the results are ANDed. While a task is being checked, step-change events left
 * unhandled here are passed on to it.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    internal abstract class TransferBaseCheckTask : AsyncTask
    {
        protected ICollection<IAsyncTask> tasks;
        /// <summary>
        /// Set only while the loop runs. When it is null, step events stay with this task.
        /// </summary>
        private IInnerContentTransferTask currentTask = null;
        protected bool needAllOk;

        public TransferBaseCheckTask(ICollection<IAsyncTask> tasks, bool needAllOk)
        {
            this.tasks = tasks;
            this.needAllOk = needAllOk;
        }

        #region AsyncTask Members

        protected override bool OnWork(object workUserState)
        {
            bool workFlag = true;
            if (tasks.Count > 0)
            {
                // The share is taken over all tasks, even those skipped. Four tasks and a
                // remaining weight of 1 give 0.25 each.
                double itemWeight = RemainWeight / tasks.Count;
                foreach (IContentTransferTask task in tasks)
                {
                    if (CanContinue && task.CanContinue)
                    {
                        // Tasks that are not IInnerContentTransferTask leave currentTask null, so
                        // their step events are not forwarded.
                        currentTask = task as IInnerContentTransferTask;
                        workFlag &= CheckTask(task,  itemWeight);
                        // With needAllOk, the first failure ends the loop, and later tasks are not
                        // checked.
                        if (needAllOk && !workFlag)
                        {
                            break;                           
                        }
                    }
                }
                currentTask = null;                
            }          
            return workFlag;
        }

        protected abstract bool CheckTask(IContentTransferTask subTask,  double itemWeight);

        /// <summary>
        /// Base handling runs first, and the event reaches the current task only if nothing marked
        /// it handled.
        /// </summary>
        protected override void OnStepChanged(IAsyncTaskStepEventArgs e)
        {
            base.OnStepChanged(e);
            if (currentTask != null && !e.Handled)
            {
                currentTask.ReportStepChanged(e);
            }
        }

        #endregion

    }

    internal class TransferCheckLoadTask : TransferBaseCheckTask
    {
        public TransferCheckLoadTask(ICollection<IAsyncTask> tasks, bool needAllOk)
            : base(tasks, needAllOk)
        {
        }

        protected override bool CheckTask(IContentTransferTask subTask, double itemWeight)
        {
            bool workFlag = true;
            // A task that cannot load counts as passed.
            if (subTask.CanLoad())
            {
                workFlag = ExecuteTask(subTask.CheckLoad(ExpectTaskState.Ignore), itemWeight);
            }
            return workFlag;
        }
    }

    internal class TransferCheckSaveTask : TransferBaseCheckTask
    {
        public TransferCheckSaveTask(ICollection<IAsyncTask> tasks, bool needAllOk)
            : base(tasks, needAllOk)
        {
        }

        protected override bool CheckTask(IContentTransferTask subTask,  double itemWeight)
        {
            bool workFlag = true;
            // A task that cannot save counts as passed.
            if (subTask.CanSave())
            {
                workFlag = ExecuteTask(subTask.CheckSave(ExpectTaskState.Ignore), itemWeight);
            }
            return workFlag;
        }
    }

    internal class TransferCheckTask : TransferBaseCheckTask
    {
        public TransferCheckTask(ICollection<IAsyncTask> tasks, bool needAllOk)
            : base(tasks, needAllOk)
        {
        }

        protected override bool CheckTask(IContentTransferTask subTask, double itemWeight)
        {
            bool workFlag = true;
            if (subTask.CanLoad())
            {
                workFlag = ExecuteTask(subTask.CheckLoad(ExpectTaskState.Ignore), itemWeight);
                // The save check runs only if the load check leaves the task able to continue.
                // Both checks use itemWeight, so a task checked both ways uses twice its share.
                if (subTask.CanContinue && subTask.CanSave())
                {
                    workFlag &= ExecuteTask(subTask.CheckSave(ExpectTaskState.Ignore), itemWeight);
                }
            }
            return workFlag;
        }
    }
    
}
