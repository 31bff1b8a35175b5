using System;
using System.Linq;
using System.Threading;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A transfer made of child tasks (Tasks): the devices and options of TransferTask, and the
    /// count of children that succeeded.
    /// </summary>
    public class MultiTransferTask : MultiAsyncTask, IMobileTransferTask
    {
        protected IMobileDevice sourceDevice;
        protected IMobileDevice destDevice;
        protected TransferOptions options;
        protected IAsyncTask curTask = null;
        private int succeededCount;

        public MultiTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.sourceDevice = sourceDevice;
            this.destDevice = destDevice;
            this.options = options;
        }

        /// <summary>
        /// Cancels the device task running for this one too.
        /// </summary>
        public override void Cancel()
        {
            var task = curTask;
            if (task != null)
                task.Cancel();
            base.Cancel();
        }

        public IMobileDevice SourceDevice
        {
            get { return sourceDevice; }
        }

        public virtual IMobileDevice DestDevice
        {
            get { return destDevice; }
            set { destDevice = value; }
        }

        public TransferOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public int SucceededCount
        {
            get { return succeededCount; }
            set { succeededCount = value; }
        }

        protected void IncSucceededCount()
        {
            Interlocked.Increment(ref succeededCount);
        }

        /// <summary>
        /// The children that completed and failed.
        /// </summary>
        public virtual int FailuredCount
        {
            get
            {
                int count = 0;
                foreach (IAsyncTask task in Tasks.ToArray())
                {
                    if (task.IsCompleted && !task.IsSuccessCompleted)
                        count++;
                }
                return count;
            }
        }

        public virtual int UnSucceededCount
        {
            get { return Math.Max(0, Tasks.Count - SucceededCount); }
        }

        /// <summary>
        /// True once the task has completed without success.
        /// </summary>
        public bool IsFailure
        {
            get { return IsCompleted && !IsSuccessCompleted; }
        }

        /// <summary>
        /// The weight not yet given out, for a last step to take.
        /// </summary>
        protected double AutoRemainWeight
        {
            get { return RemainWeight; }
        }

        public bool ClearDest
        {
            get { return IsSet(TransferOptions.ClearDest); }
            set { Set(TransferOptions.ClearDest, value); }
        }

        public bool Merge
        {
            get { return IsSet(TransferOptions.Merge); }
            set { Set(TransferOptions.Merge, value); }
        }

        public bool SkipDuplicate
        {
            get { return IsSet(TransferOptions.SkipDuplicate); }
            set { Set(TransferOptions.SkipDuplicate, value); }
        }

        public bool ConvertOnDemand
        {
            get { return IsSet(TransferOptions.ConvertOnDemand); }
            set { Set(TransferOptions.ConvertOnDemand, value); }
        }

        public bool TransferThumbnail
        {
            get { return IsSet(TransferOptions.TransferThumbnail); }
            set { Set(TransferOptions.TransferThumbnail, value); }
        }

        public bool ParallelTransfer
        {
            get { return IsSet(TransferOptions.ParallelTransfer); }
            set { Set(TransferOptions.ParallelTransfer, value); }
        }

        public bool TransferDeleted
        {
            get { return IsSet(TransferOptions.TransferDeleted); }
            set { Set(TransferOptions.TransferDeleted, value); }
        }

        public bool EstimateRemaining
        {
            get { return IsSet(TransferOptions.EstimateRemaining); }
            set { Set(TransferOptions.EstimateRemaining, value); }
        }

        private bool IsSet(TransferOptions option)
        {
            return (options & option) == option;
        }

        private void Set(TransferOptions option, bool value)
        {
            if (value)
                options |= option;
            else
                options &= ~option;
        }
    }
}
