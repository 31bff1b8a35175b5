/*
 * Asks each content transfer task to prepare its save, one after another, with equal shares of the
 * remaining weight, and stops at the first failure.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    internal class TransferPrepareTask : AsyncTask
    {
        private ICollection<IAsyncTask> tasks;
        public TransferPrepareTask(ICollection<IAsyncTask> tasks)
        {
            this.tasks = tasks;
        }

        #region AsyncTask Members

        protected override bool OnWork(object workUserState)
        {
            bool workFlag = true;
            // The share is taken over all tasks, including any skipped, so three tasks get a third
            // each.
            double itemWeight = RemainWeight / tasks.Count;
            foreach (IContentTransferTask task in tasks)
            {
                if (CanContinue && task.CanContinue)
                {
                    workFlag &=ExecuteTask(task.PrepareSave(), itemWeight);
                }
                if (!workFlag)
                    break;
            }
            return workFlag;
        }
        #endregion
    }
}
