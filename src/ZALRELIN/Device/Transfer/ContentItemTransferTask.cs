using System.ComponentModel;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves one item of a content task. The content task does the work through the item's own
    /// Transfer method; the item completes when its save on the destination ends.
    /// </summary>
    public abstract class ContentItemTransferTask : TransferTask, IContentItemTransferTask
    {
        protected object sourceItem;
        protected object destItem;
        protected TransferContentType contentType;
        private ContentItemTransferStep step;

        public ContentItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, object sourceItem, TransferContentType contentType, TransferOptions options)
            : base(sourceDevice, destDevice, options)
        {
            this.sourceItem = sourceItem;
            this.contentType = contentType;
        }

        public abstract IMobileResManager SourceContentManager { get; }

        public abstract IMobileResManager DestContentManager { get; }

        public object SourceItem
        {
            get { return sourceItem; }
        }

        public virtual long ContentSize
        {
            get { return 0; }
        }

        public virtual long ProcessedSize
        {
            get { return 0; }
        }

        /// <summary>
        /// A change of step is reported as a step named after it.
        /// </summary>
        public ContentItemTransferStep Step
        {
            get { return step; }
            set
            {
                if (step != value)
                {
                    step = value;
                    OnStepChanged(value.ToString(), value);
                }
            }
        }

        /// <summary>
        /// The item's save ended: the item completes with its result.
        /// </summary>
        protected void OnSaveCompleted(object sender, SyncItemCompletedEventArgs e)
        {
            FireCompleted(e);
        }

        /// <summary>
        /// The progress of a device task the item does not run itself (one left to a transaction)
        /// is the item's progress.
        /// </summary>
        protected void ReportStepProgress(ProgressChangedEventArgs e)
        {
            CancelableProgressChangedEventArgs args = e as CancelableProgressChangedEventArgs;
            OnProgress(args != null ? args.HiProgressPercentage : e.ProgressPercentage);
        }
    }
}
